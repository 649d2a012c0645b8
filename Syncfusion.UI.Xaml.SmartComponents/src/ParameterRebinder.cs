/*
 * Rewrites an expression tree so that each parameter whose type equals the replacement's type
 * becomes that one replacement. Subexpressions built over separate parameters of the element type
 * can then compile into a single lambda. Parameters of other types are left unchanged.
 */
using System.Linq.Expressions;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    internal class ParameterRebinder : ExpressionVisitor
    {
        private readonly ParameterExpression _replacement;

        public ParameterRebinder(ParameterExpression replacement)
        {
            _replacement = replacement;
        }

        public static Expression Replace(Expression expression, ParameterExpression replacement)
        {
            return new ParameterRebinder(replacement).Visit(expression);
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            // Any parameter of the same element type is bound to the shared parameter
            if (node.Type == _replacement.Type)
                return _replacement;

            return base.VisitParameter(node);
        }
    }
}
