// Stand-in for the vendor's Syncfusion.Data.Extensions (the vendor assembly is not served here),
// written from the calls in Syncfusion.UI.Xaml.SmartComponents only: builds filter rules into expression trees over a record.
using System.Data;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Syncfusion.Data.Extensions;

public static class QueryableExtensions
{
    /// <summary>
    /// The rule as a boolean expression over <paramref name="parameter"/>: the cell is read by
    /// <paramref name="accessor"/> (a Func&lt;object, object&gt; over the record) when given, else
    /// from the record's <paramref name="mappingName"/>.
    /// </summary>
    public static Expression Predicate(this IQueryable source, ParameterExpression parameter, string mappingName, object? filterValue,
        FilterType filterType, FilterBehavior filterBehavior, bool isCaseSensitive, Type? sourceType, Delegate? accessor = null)
        => Build(parameter, mappingName, filterValue, filterType, filterBehavior, isCaseSensitive, accessor);

    public static Expression CreatePredicate(this IQueryable source, ParameterExpression parameter, string mappingName, object? filterValue,
        FilterType filterType, FilterPredicate filterPredicate, bool isCaseSensitive, Type? sourceType, Delegate? accessor)
        => Build(parameter, mappingName, filterValue, filterType, filterPredicate.FilterBehavior, isCaseSensitive, accessor);

    public static Expression OrPredicate(this Expression left, Expression right) => Expression.Or(left, right);
    public static Expression AndPredicate(this Expression left, Expression right) => Expression.And(left, right);
    public static Expression OrElsePredicate(this Expression left, Expression right) => Expression.OrElse(left, right);
    public static Expression AndAlsoPredicate(this Expression left, Expression right) => Expression.AndAlso(left, right);

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source) action(item);
    }

    internal static Expression Build(ParameterExpression parameter, string mappingName, object? filterValue, FilterType filterType,
        FilterBehavior filterBehavior, bool isCaseSensitive, Delegate? accessor)
    {
        var cell = accessor != null
            ? Expression.Convert(Expression.Invoke(Expression.Constant(accessor), Expression.Convert(parameter, typeof(object))), typeof(object))
            : CellValue(parameter, mappingName);
        return Expression.Call(typeof(FilterEvaluator).GetMethod(nameof(FilterEvaluator.Matches))!, cell,
            Expression.Constant(filterValue, typeof(object)), Expression.Constant(filterType),
            Expression.Constant(filterBehavior), Expression.Constant(isCaseSensitive));
    }

    /// <summary>The record's value under a (dotted) column name, as object: a data row's column or a property path.</summary>
    internal static Expression CellValue(Expression record, string mappingName)
    {
        if (typeof(DataRowView).IsAssignableFrom(record.Type))
            return Expression.Call(typeof(QueryableExtensions).GetMethod(nameof(RowValue), BindingFlags.Static | BindingFlags.NonPublic)!,
                record, Expression.Constant(mappingName));
        foreach (var part in mappingName.Split('.'))
            record = Expression.PropertyOrField(record, part);
        return Expression.Convert(record, typeof(object));
    }

    private static object? RowValue(DataRowView row, string column)
        => row.DataView.Table!.Columns.Contains(column) ? row[column] : null;
}

/// <summary>Evaluates one rule against one cell value.</summary>
public static class FilterEvaluator
{
    public static bool Matches(object? value, object? filterValue, FilterType filterType, FilterBehavior filterBehavior, bool isCaseSensitive)
    {
        if (value is DBNull) value = null;
        if (filterValue is DBNull) filterValue = null;
        // The negated types are the positive test inverted.
        var negate = filterType is FilterType.NotEquals or FilterType.NotContains or FilterType.NotStartsWith or FilterType.NotEndsWith;
        if (negate) filterType = filterType - 1;

        bool result;
        if (filterValue is null)
            result = filterType == FilterType.Equals && (value is null || (filterBehavior == FilterBehavior.StringTyped && value is string { Length: 0 }));
        else
        {
            var textual = filterType is FilterType.Contains or FilterType.StartsWith or FilterType.EndsWith;
            int? order = filterBehavior == FilterBehavior.StronglyTyped && !textual && value is not null ? CompareTyped(value, filterValue) : null;
            if (order is null && filterBehavior == FilterBehavior.StronglyTyped && value is null)
                result = false;
            else if (order is null)
            {
                var text = Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
                var wanted = Convert.ToString(filterValue, CultureInfo.CurrentCulture) ?? string.Empty;
                var comparison = isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
                result = filterType switch
                {
                    FilterType.Contains => text.Contains(wanted, comparison),
                    FilterType.StartsWith => text.StartsWith(wanted, comparison),
                    FilterType.EndsWith => text.EndsWith(wanted, comparison),
                    _ => Ordered(filterType, string.Compare(text, wanted, comparison)),
                };
            }
            else
                result = Ordered(filterType, order.Value);
        }
        return result != negate;
    }

    private static bool Ordered(FilterType filterType, int order) => filterType switch
    {
        FilterType.Equals => order == 0,
        FilterType.LessThan => order < 0,
        FilterType.LessThanOrEqual => order <= 0,
        FilterType.GreaterThan => order > 0,
        FilterType.GreaterThanOrEqual => order >= 0,
        _ => false,
    };

    /// <summary>The cell against the value converted to the cell's type; null when they can't be compared.</summary>
    private static int? CompareTyped(object value, object filterValue)
    {
        try
        {
            if (value is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal)
                return decimal.Compare(Convert.ToDecimal(value, CultureInfo.InvariantCulture), Convert.ToDecimal(filterValue, CultureInfo.InvariantCulture));
            var type = value.GetType();
            var converted = type.IsEnum ? (filterValue is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, filterValue))
                : type == typeof(Guid) ? Guid.Parse(Convert.ToString(filterValue, CultureInfo.InvariantCulture)!)
                : Convert.ChangeType(filterValue, type, CultureInfo.InvariantCulture);
            return value is IComparable comparable ? comparable.CompareTo(converted) : Equals(value, converted) ? 0 : null;
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
        {
            return null;
        }
    }
}
