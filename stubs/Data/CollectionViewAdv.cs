// Stand-in for the vendor's Syncfusion.Data collection views (the vendor assembly is not served
// here), written from the calls in Syncfusion.UI.Xaml.SmartComponents only. WPF's ListCollectionView does the filtering, sorting
// and grouping; a data view source is followed through its ListChanged event.
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Data;
using Syncfusion.Data.Extensions;

namespace Syncfusion.Data;

public class QueryableCollectionView : ListCollectionView
{
    private readonly IEnumerable source;

    public QueryableCollectionView(object source) : base(AsList(source))
    {
        this.source = source is IListSource listSource ? listSource.GetList() : (IEnumerable)source;
        SourceType = this.source is DataView ? typeof(DataRowView)
            : this.source.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0] is { } t && t != typeof(object) ? t
            : this.source.Cast<object>().FirstOrDefault()?.GetType() ?? typeof(object);
        if (this.source is IBindingList bindingList && this.source is not System.Collections.Specialized.INotifyCollectionChanged)
            bindingList.ListChanged += OnListChanged;
    }

    /// <summary>The records of the source, typed by <see cref="SourceType"/>.</summary>
    public new IEnumerable SourceCollection
        => (IEnumerable)typeof(Enumerable).GetMethod(nameof(Enumerable.Cast))!.MakeGenericMethod(SourceType).Invoke(null, new object[] { source })!;

    public Type SourceType { get; }

    public override void DetachFromSourceCollection()
    {
        if (source is IBindingList bindingList) bindingList.ListChanged -= OnListChanged;
        base.DetachFromSourceCollection();
    }

    // A data view tells of added, removed and re-filtered rows only through ListChanged.
    private void OnListChanged(object? sender, ListChangedEventArgs e)
    {
        if (!IsAddingNew && !IsEditingItem && e.ListChangedType != ListChangedType.ItemChanged) Refresh();
    }

    private static IList AsList(object source) => source switch
    {
        IListSource listSource => listSource.GetList(),
        IList list => list,
        IEnumerable items => items.Cast<object>().ToList(),
        _ => throw new ArgumentException("The source is not a collection.", nameof(source)),
    };
}

public class CollectionViewAdv : QueryableCollectionView
{
    public CollectionViewAdv(object source) : base(source) { }

    /// <summary>
    /// Reads a column of a record (passed as object): its value, or its text in the current culture.
    /// Null when the records have no such column.
    /// </summary>
    public Expression<Func<object, object?>>? GetExpressionFunc(string mappingName, DataOperation operation, DataReflectionMode mode)
    {
        var record = Expression.Parameter(typeof(object), "record");
        try
        {
            var value = QueryableExtensions.CellValue(Expression.Convert(record, SourceType), mappingName);
            if (mode == DataReflectionMode.Display)
                value = Expression.Call(typeof(Convert).GetMethod(nameof(Convert.ToString), new[] { typeof(object), typeof(IFormatProvider) })!,
                    value, Expression.Constant(CultureInfo.CurrentCulture, typeof(IFormatProvider)));
            return Expression.Lambda<Func<object, object?>>(value, record);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}
