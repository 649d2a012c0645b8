// Stand-in for the vendor's grid column, row and cell types (the vendor assembly is not served
// here), written from the calls in Syncfusion.UI.Xaml.SmartComponents only. WPF's DataGrid column, row and cell do the work.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.Grid;

/// <summary>A text column bound to <see cref="MappingName"/>; its filter rules filter the grid's rows.</summary>
public class GridColumn : DataGridTextColumn
{
    private string mappingName = string.Empty;

    public GridColumn()
    {
        FilterPredicates.CollectionChanged += (_, _) => (DataGridOwner as SfDataGrid)?.ApplyFilter();
    }

    public string MappingName
    {
        get => mappingName;
        set
        {
            mappingName = value;
            Binding = new Binding(value);
            SortMemberPath = value;
            Header ??= value;
        }
    }

    public ObservableCollection<FilterPredicate> FilterPredicates { get; } = new();
}

public class SortColumnDescription
{
    public string ColumnName { get; set; } = string.Empty;
    public ListSortDirection SortDirection { get; set; }
}

public class GroupColumnDescription
{
    public string ColumnName { get; set; } = string.Empty;
}

/// <summary>The grid's row: a DataGridRow whose cells are <see cref="GridCell"/>s.</summary>
public class VirtualizingCellsControl : DataGridRow
{
    static VirtualizingCellsControl()
        => DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingCellsControl), new FrameworkPropertyMetadata(typeof(DataGridRow)));

    public VirtualizingCellsControl()
    {
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
        border.AppendChild(new FrameworkElementFactory(typeof(GridCellsPresenter)));
        Template = new ControlTemplate(typeof(VirtualizingCellsControl)) { VisualTree = border };
    }
}

public class GridCellsPresenter : DataGridCellsPresenter
{
    static GridCellsPresenter()
        => DefaultStyleKeyProperty.OverrideMetadata(typeof(GridCellsPresenter), new FrameworkPropertyMetadata(typeof(DataGridCellsPresenter)));

    protected override DependencyObject GetContainerForItemOverride() => new GridCell();
}

public class GridCell : DataGridCell
{
    static GridCell()
        => DefaultStyleKeyProperty.OverrideMetadata(typeof(GridCell), new FrameworkPropertyMetadata(typeof(DataGridCell)));
}
