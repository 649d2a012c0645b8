// Stand-in for the vendor's Syncfusion.Data filter types (the vendor assembly is not served here),
// written from the calls in Syncfusion.UI.Xaml.SmartComponents only.
namespace Syncfusion.Data;

/// <summary>How a rule compares a cell with its value.</summary>
public enum FilterType
{
    Equals, NotEquals, Contains, NotContains, StartsWith, NotStartsWith, EndsWith, NotEndsWith,
    LessThan, LessThanOrEqual, GreaterThan, GreaterThanOrEqual
}

/// <summary>How a rule joins the rule before it.</summary>
public enum PredicateType { And, Or, AndAlso, OrElse }

/// <summary>StringTyped compares text; StronglyTyped converts the value to the cell's type.</summary>
public enum FilterBehavior { StringTyped, StronglyTyped }

/// <summary>Whether a rule reads the cell's value or its display text.</summary>
public enum ColumnFilter { Value, DisplayText }

public enum DataOperation { CustomComparer }

public enum DataReflectionMode { Value, Display }

/// <summary>One filter rule of a column.</summary>
public class FilterPredicate
{
    public FilterType FilterType { get; set; }
    public object? FilterValue { get; set; }
    public PredicateType PredicateType { get; set; }
    public FilterBehavior FilterBehavior { get; set; }
    public bool IsCaseSensitive { get; set; }
    public ColumnFilter FilterMode { get; set; }
}
