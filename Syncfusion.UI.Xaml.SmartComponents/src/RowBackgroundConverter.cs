/*
 * Chooses a row background brush by testing the bound item against the row highlight rules held in
 * SfSmartDataGridHelper. Convert reads the highlighted column and rule list, compiles the view's
 * display and value getters, and asks PredicateBuilder for one predicate expression. It then
 * compiles that expression through PredicateCache, so later calls with the same key reuse the
 * delegate. A match yields the first rule's color; the other outcomes shown yield a transparent
 * brush.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Data.Extensions;
using System.Linq;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    internal class RowBackgroundConverter : IValueConverter
    {
        public object Convert(object bindingValue, Type targetType, object parameter, CultureInfo culture)
        {
            // no value :
            if (bindingValue == null)
                return new SolidColorBrush(Colors.Transparent);

            // no grid instance :
            if (parameter is not SfSmartDataGrid smartgrid)
                return new SolidColorBrush(Colors.Transparent);

            var column = SfSmartDataGridHelper.RowhighlightedColumn;
            if (column == null || string.IsNullOrEmpty(column.MappingName))
                return new SolidColorBrush(Colors.Transparent);

            // On a match only the first entry's HighlightColor is used, so every rule in the
            // collection leads to the same color.
            var filterPredicates = SfSmartDataGridHelper.RowHighlightPredicateCollection.Select(r => r.HighlightFilterPredicate).ToList();

            //Storing the expressions lambda function in cache for faster threshold
            Type elementType = smartgrid.SourceType ?? bindingValue.GetType();
            ParameterExpression paramExpression = Expression.Parameter(elementType, "x");

            // Get the underlying IQueryable source (if present).
            var view = smartgrid.View;
            // Without a QueryableCollectionView, an empty queryable of the element type is used
            // instead. Source is therefore never null, and PredicateBuilder's choice of path
            // depends only on whether viewAdv is null.
            var source = (view as QueryableCollectionView)?.SourceCollection?.AsQueryable()
                         ?? Array.CreateInstance(elementType, 0).AsQueryable();
            var viewAdv = view as CollectionViewAdv;

            Delegate displayLambda = null;
            Delegate valueLambda = null;

            if (view is CollectionViewAdv grid)
            {
                // These getters are compiled on every call, even when the predicate delegate is
                // already cached.
                var displayFunc = grid.GetExpressionFunc(column.MappingName, Syncfusion.Data.DataOperation.CustomComparer, DataReflectionMode.Display);
                var valueFunc = grid.GetExpressionFunc(column.MappingName, Syncfusion.Data.DataOperation.CustomComparer, DataReflectionMode.Value);
                if(valueFunc != null) valueLambda = valueFunc.Compile();
                if(displayFunc!= null) displayLambda = displayFunc.Compile();
            }

            // The predicate expression is rebuilt on each call; the cache below only spares the
            // compilation.
            var predicate = PredicateBuilder.BuildCompositePredicate(
                paramExpression, elementType, column.MappingName,
                filterPredicates, source, viewAdv, displayLambda, valueLambda, culture);

            if (predicate == null)
                return new SolidColorBrush(Colors.Transparent);

            var key = PredicateCache.MakeKey(elementType, column.MappingName, filterPredicates, culture);
            var del = PredicateCache.GetOrAdd(key, () =>
            {
                // create lambda type: Func<TElement, bool> (we will compile via generic Lambda invocation)
                // Build lambda typed dynamically:
                var lambda = Expression.Lambda(ParameterRebinder.Replace(predicate, paramExpression), paramExpression);
                // compile
                return lambda.Compile();
            });

            // The delegate takes one argument of the element type, so bindingValue must be of that
            // type.
            var isMatch = (bool?)del.DynamicInvoke(bindingValue);

            if (isMatch == true)
                return BrushFromString(SfSmartDataGridHelper.RowHighlightPredicateCollection[0].HighlightColor, smartgrid);
            return new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Throws NotSupportedException for any input, so bindings using this converter must not
        /// write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();


        internal static SolidColorBrush BrushFromString(string colorString, SfSmartDataGrid smartgrid)
        {
            // An empty color falls back to the grid's HighlightBrush. Text that ColorConverter
            // rejects, such as "notacolor", gives a transparent brush, while "Red" or "#FF0000"
            // gives red.
            if (string.IsNullOrWhiteSpace(colorString)) return smartgrid.HighlightBrush;
            try
            {
                var obj = System.Windows.Media.ColorConverter.ConvertFromString(colorString.Trim());
                if (obj is System.Windows.Media.Color c) return new SolidColorBrush(c);
            }
            catch { }
            return new SolidColorBrush(Colors.Transparent);
        }
    }
}
