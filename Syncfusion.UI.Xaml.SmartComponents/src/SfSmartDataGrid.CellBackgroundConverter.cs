/*
 * Builds and evaluates the highlight predicate for smart grid rows and cells. PredicateBuilder
 * turns an ordered list of filter rules into one boolean expression. It takes each rule's body
 * from CellBackgroundConverter.GetPredicates when a CollectionViewAdv is available, and otherwise
 * from a FallbackCompare call over a value read by MinimalAccessor.
 * CellBackgroundConverter.Convert mirrors RowBackgroundConverter.Convert but reads the cell
 * highlight column and rules. Both converters share PredicateCache, so the same column and rules
 * reuse one compiled delegate.
 */
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using Syncfusion.Data;
using System.Globalization;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Data.Extensions;
using System.Linq;
using System.Collections;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    internal static class PredicateBuilder
    {
        /// <summary>
        /// Rules form groups. A rule whose PredicateType is And or Or joins the current group; any
        /// other type closes that group and opens a new one. Each group joins the result with the
        /// type of the rule that opened it. Example: A, B(Or), C(AndAlso), D(And) yields (A Or B)
        /// AndAlso (C And D). The first rule's own PredicateType is ignored. Null or empty rules
        /// give null, which both callers turn into a transparent brush.
        /// </summary>
        public static Expression BuildCompositePredicate(
            ParameterExpression paramExpression,
            Type elementType,
            string mappingName,
            IList<FilterPredicate> rules,
            IQueryable source,
            CollectionViewAdv viewAdv,
            Delegate displayLambda,
            Delegate valueLambda,
            CultureInfo culture)
        {
            if (rules == null || rules.Count == 0)
                return null;

            Expression predicate = null;   // accumulates groups joined by AndAlso/OrElse
            Expression orGroup = null;      // current group joined by And/Or
            // The OrElse default is never applied. The first closed group becomes the result
            // directly, and this value is overwritten before the next join.
            PredicateType activeOrGeneralType = PredicateType.OrElse; // how the current group joins the previous ones

            for (int i = 0; i < rules.Count; i++)
            {
                var rule = rules[i];
                Expression body = null;

                // Build per-rule body
                if (source != null && viewAdv != null)
                {
                    // Both converters pass a non-null source, so this branch is taken whenever the
                    // view is a CollectionViewAdv.
                    body = CellBackgroundConverter.GetPredicates(
                        paramExpression,
                        source,
                        rule,
                        mappingName,
                        viewAdv,
                        displayLambda,
                        valueLambda
                    );
                } else
                {
                    // The fresh parameter from MinimalAccessor is discarded here; the caller
                    // rebinds it to the shared parameter with ParameterRebinder before compiling.
                    if (!MinimalAccessor.TryGetValueAsObjectExpression(elementType, mappingName, out var p, out var valueAsObject))
                        continue;

                    // Build: FallbackCompare.CompareObjects(value, rule.FilterValue, rule.FilterType, rule.IsCaseSensitive, culture)
                    var rightObj = Expression.Constant(rule.FilterValue, typeof(object));
                    var opConst = Expression.Constant(rule.FilterType, typeof(FilterType));
                    var caseConst = Expression.Constant(rule.IsCaseSensitive, typeof(bool));
                    var cultureConst = Expression.Constant(culture, typeof(System.Globalization.CultureInfo));

                    // The rule's value, operator, case flag and culture are baked in as constants,
                    // so each compiled delegate is tied to those rule values.
                    var helperMethod = typeof(FallbackCompare).GetMethod(nameof(FallbackCompare.CompareObjects), BindingFlags.Public | BindingFlags.Static);
                    body = Expression.Call(helperMethod, valueAsObject, rightObj, opConst, caseConst, cultureConst);
                }

                if (orGroup == null)
                {
                    // First rule starts a group
                    orGroup = body;
                    continue;
                }

                // Example: after A, rule B with Or turns the group into A Or B and leaves the
                // accumulated result untouched.
                if (rule.PredicateType == PredicateType.Or || rule.PredicateType == PredicateType.And)
                {
                    // And/Or rule: combine within current group
                    orGroup = (rule.PredicateType == PredicateType.Or)
                        ? orGroup.OrPredicate(body)
                        : orGroup.AndPredicate(body);

                    continue;
                }

                // Encountered an AndAlso/OrElse rule: close previous group, start new one
                if (predicate == null)
                    predicate = orGroup;
                else
                {
                    // The closing group joins with the type stored when that group was opened, not
                    // with the type of the rule now closing it.
                    if (activeOrGeneralType == PredicateType.OrElse)
                        predicate = predicate.OrElsePredicate(orGroup);
                    else
                        predicate = predicate.AndAlsoPredicate(orGroup);
                }
                orGroup = body;
                activeOrGeneralType = rule.PredicateType;
            }

            // Close final open group
            if (orGroup != null)
            {
                // With a single group, that is when only And/Or rules follow the first, the result
                // is that group alone.
                if (predicate == null)
                    predicate = orGroup;
                else
                {
                    if (activeOrGeneralType == PredicateType.OrElse)
                        predicate = predicate.OrElsePredicate(orGroup);
                    else
                        predicate = predicate.AndAlsoPredicate(orGroup);
                }
            }

            return predicate;
        }
    }

    internal class CellBackgroundConverter : IValueConverter
    {
        /// <summary>
        /// FilterMode picks the getter: DisplayText uses the display getter, and any other mode
        /// uses the value getter. With no getter, the plain Predicate extension builds the body
        /// from the mapping name. Value mode passes the whole rule to CreatePredicate together with
        /// the getter. Any other mode with a getter goes to Predicate with that getter.
        /// </summary>
        internal static Expression GetPredicates(ParameterExpression parameterExpression, IQueryable source, FilterPredicate filterPredicate,string mappingName, CollectionViewAdv view,Delegate displayLambda,Delegate valueLambda)
        {
            var lambdaExpression = filterPredicate.FilterMode == ColumnFilter.DisplayText
                ? displayLambda
                : valueLambda;
            if (lambdaExpression == null)
            {
                return source.Predicate(
                    parameterExpression,
                    mappingName,
                    filterPredicate.FilterValue,
                    filterPredicate.FilterType,
                    filterPredicate.FilterBehavior,
                    filterPredicate.IsCaseSensitive,
                    view.SourceType);
            }

            if (filterPredicate.FilterMode == ColumnFilter.Value)
            {
                return source.CreatePredicate(
                    parameterExpression,
                    mappingName,
                    filterPredicate.FilterValue,
                    filterPredicate.FilterType,
                    filterPredicate,
                    filterPredicate.IsCaseSensitive,
                    view.SourceType,
                    lambdaExpression);
            }
            return source.Predicate(
                parameterExpression,
                mappingName,
                filterPredicate.FilterValue,
                filterPredicate.FilterType,
                filterPredicate.FilterBehavior,
                filterPredicate.IsCaseSensitive,
                view.SourceType,
                lambdaExpression);
        }
        /// <summary>
        /// Follows the same steps as RowBackgroundConverter.Convert against the cell highlight
        /// state. It returns the first cell rule's color on a match and a transparent brush
        /// otherwise.
        /// </summary>
        public object Convert(object bindingValue, Type targetType, object parameter, CultureInfo culture)
        {
            // no value :
            if (bindingValue == null)
                return new SolidColorBrush(Colors.Transparent);

            // no grid instance :
            if (parameter is not SfSmartDataGrid smartgrid)
                return new SolidColorBrush(Colors.Transparent);

            var column = SfSmartDataGridHelper.CellhighlightedColumn;
            if (column == null || string.IsNullOrEmpty(column.MappingName))
                return new SolidColorBrush(Colors.Transparent);

            var filterPredicates = SfSmartDataGridHelper.CellHighlightPredicateCollection.Select(r => r.HighlightFilterPredicate).ToList();

            //Storing the expressions lambda function in cache for faster threshold
            Type elementType = smartgrid.SourceType ?? bindingValue.GetType();
            // A new parameter is made on each call, but the cached delegate keeps the tree from
            // the first call that added it, so it does not depend on this instance.
            ParameterExpression paramExpression = Expression.Parameter(elementType, "x");

            // Get the underlying IQueryable source (if present).
            var view = smartgrid.View;

            // When there is no queryable source, an empty queryable of the element type is used,
            // which keeps source non-null.
            var source = (view as QueryableCollectionView)?.SourceCollection?.AsQueryable()
                         ?? Array.CreateInstance(elementType, 0).AsQueryable();
            var viewAdv = view as CollectionViewAdv;

            Delegate displayLambda = null;
            Delegate valueLambda = null;

            if (view is CollectionViewAdv grid)
            {
                var displayFunc = grid.GetExpressionFunc(column.MappingName, Syncfusion.Data.DataOperation.CustomComparer, DataReflectionMode.Display);
                var valueFunc = grid.GetExpressionFunc(column.MappingName, Syncfusion.Data.DataOperation.CustomComparer, DataReflectionMode.Value);
                if (valueFunc != null) valueLambda = valueFunc.Compile();
                if (displayFunc != null) displayLambda = displayFunc.Compile();
            }

            // Rules reach PredicateBuilder in collection order, and that order decides the
            // grouping.
            var predicate = PredicateBuilder.BuildCompositePredicate(
                paramExpression, elementType, column.MappingName,
                filterPredicates, source, viewAdv, displayLambda, valueLambda, culture);
            if (predicate == null)
                return new SolidColorBrush(Colors.Transparent);

            // The key covers element type, column, rule fields and culture, but not the view, so
            // the first compiled check for a key is reused when the view differs.
            var key = PredicateCache.MakeKey(elementType, column.MappingName, filterPredicates, culture);
            var del = PredicateCache.GetOrAdd(key, () =>
            {
                // create lambda type: Func<TElement, bool> (we will compile via generic Lambda invocation)
                // Build lambda typed dynamically:
                var lambda = Expression.Lambda(ParameterRebinder.Replace(predicate, paramExpression), paramExpression);
                // compile
                return lambda.Compile();
            });

            // Only a result of exactly true picks the highlight color; any other result leaves the
            // cell transparent.
            var isMatch = (bool?)del.DynamicInvoke(bindingValue);

            if (isMatch == true)
                return RowBackgroundConverter.BrushFromString(SfSmartDataGridHelper.CellHighlightPredicateCollection[0].HighlightColor, smartgrid);

            return new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Returns null for any input, whereas the row converter throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
