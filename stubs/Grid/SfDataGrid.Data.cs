// Stand-in for the vendor's SfDataGrid, continued (the vendor assembly is not served here): the
// members the smart grid's calls. The rows show through a CollectionViewAdv over ItemsSource, which
// takes the columns' filter rules and the sort and group descriptions.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;

namespace Syncfusion.UI.Xaml.Grid;

public partial class SfDataGrid
{
    public static new readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource), typeof(object), typeof(SfDataGrid), new PropertyMetadata(null, (d, e) => ((SfDataGrid)d).OnSourceChanged(e.NewValue)));

    private ObservableCollection<SortColumnDescription>? sortColumnDescriptions;
    private ObservableCollection<GroupColumnDescription>? groupColumnDescriptions;

    /// <summary>The records as given (a DataTable, a DataView or any collection).</summary>
    public new object? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public CollectionViewAdv? View { get; private set; }

    public Type? SourceType => View?.SourceType;

    /// <summary>
    /// In this stub Columns is a read-only sequence that holds only the DataGrid columns that are
    /// GridColumns; any other column is skipped. Syncfusion's SfDataGrid.Columns is a collection
    /// that columns can be added to.
    /// </summary>
    public new IEnumerable<GridColumn> Columns => base.Columns.OfType<GridColumn>();

    public ObservableCollection<SortColumnDescription> SortColumnDescriptions => sortColumnDescriptions ??= Observed(new ObservableCollection<SortColumnDescription>());

    public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions => groupColumnDescriptions ??= Observed(new ObservableCollection<GroupColumnDescription>());

    private T Observed<T>(T collection) where T : INotifyCollectionChanged
    {
        collection.CollectionChanged += (_, _) => ApplySortAndGroup();
        return collection;
    }

    private void OnSourceChanged(object? source)
    {
        View?.DetachFromSourceCollection();
        View = source is null ? null : new CollectionViewAdv(source);
        base.ItemsSource = View;
        ApplySortAndGroup();
        ApplyFilter();
    }

    private void ApplySortAndGroup()
    {
        if (View is null) return;
        using (View.DeferRefresh())
        {
            View.SortDescriptions.Clear();
            foreach (var sort in SortColumnDescriptions) View.SortDescriptions.Add(new SortDescription(sort.ColumnName, sort.SortDirection));
            View.GroupDescriptions.Clear();
            foreach (var group in GroupColumnDescriptions) View.GroupDescriptions.Add(new PropertyGroupDescription(group.ColumnName));
        }
        if (GroupColumnDescriptions.Count > 0 && GroupStyle.Count == 0) GroupStyle.Add(GroupHeaderStyle());
    }

    /// <summary>Keeps the records that pass every filtered column; a column's rules join by their PredicateType.</summary>
    internal void ApplyFilter()
    {
        if (View is null) return;
        var record = Expression.Parameter(typeof(object), "record");
        Expression? body = null;
        foreach (var column in Columns.Where(c => c.FilterPredicates.Count > 0))
        {
            var value = View.GetExpressionFunc(column.MappingName, DataOperation.CustomComparer, DataReflectionMode.Value)?.Compile();
            var display = View.GetExpressionFunc(column.MappingName, DataOperation.CustomComparer, DataReflectionMode.Display)?.Compile();
            if (value is null) continue;
            Expression? rules = null;
            foreach (var rule in column.FilterPredicates)
            {
                var test = QueryableExtensions.Build(record, column.MappingName, rule.FilterValue, rule.FilterType, rule.FilterBehavior,
                    rule.IsCaseSensitive, rule.FilterMode == ColumnFilter.DisplayText ? display : value);
                rules = rules is null ? test
                    : rule.PredicateType is PredicateType.Or or PredicateType.OrElse ? Expression.OrElse(rules, test) : Expression.AndAlso(rules, test);
            }
            body = body is null ? rules : Expression.AndAlso(body, rules!);
        }
        View.Filter = body is null ? null : new Predicate<object>(Expression.Lambda<Func<object, bool>>(body, record).Compile());
    }

    private static GroupStyle GroupHeaderStyle()
    {
        var text = new FrameworkElementFactory(typeof(TextBlock));
        text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
        text.SetValue(TextBlock.FontWeightProperty, FontWeights.SemiBold);
        text.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 6, 4, 2));
        return new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = text } };
    }

    protected override DependencyObject GetContainerForItemOverride() => new VirtualizingCellsControl();

    /// <summary>Generated columns are <see cref="GridColumn"/>s, so their rules can filter.</summary>
    protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
    {
        var binding = (e.Column as DataGridBoundColumn)?.Binding;
        var column = new GridColumn { MappingName = e.PropertyName, Header = e.Column.Header };
        if (binding != null) column.Binding = binding;
        column.SortMemberPath = e.Column.SortMemberPath;
        e.Column = column;
        base.OnAutoGeneratingColumn(e);
    }
}
