using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ClosedXML.Excel;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Tools.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

/// <summary>
/// Base of the grid pages: the data service, the status line (<c>pub</c>) and the builders of the
/// common page parts (header with search box and buttons, grid, column, print, export and refresh
/// buttons).
/// </summary>
public abstract class ModulePageBase : UserControl
{
    private readonly Action<string> _pub;

    protected ModulePageBase(KestakipDataService dataService, Action<string> pub)
    {
        DataService = dataService;
        _pub = pub ?? (_ => { });
    }

    protected KestakipDataService DataService { get; }

    protected void PublishMessage(string message) => _pub(message);

    /// <summary>Two rows: the header (row 0) and the grid (row 1), which takes the rest.</summary>
    protected static Grid Root()
    {
        var grid = new Grid { Margin = new Thickness(16) };
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        return grid;
    }

    public static SfDataGrid WhiteGrid() => new()
    {
        Background = Brushes.White,
        RowBackground = Brushes.White,
        AutoGenerateColumns = true,
        IsReadOnly = true,
        CanUserAddRows = false,
        CanUserDeleteRows = false,
        SelectionMode = DataGridSelectionMode.Single,
        SelectionUnit = DataGridSelectionUnit.FullRow,
        HeadersVisibility = DataGridHeadersVisibility.Column,
        GridLinesVisibility = DataGridGridLinesVisibility.Horizontal,
        HorizontalGridLinesBrush = new SolidColorBrush(Color.FromRgb(230, 232, 236)),
        BorderBrush = new SolidColorBrush(Color.FromRgb(220, 224, 230)),
    };

    public static TextBox SearchBox() => new()
    {
        Width = 240,
        Height = 32,
        Margin = new Thickness(0, 0, 10, 0),
        VerticalContentAlignment = VerticalAlignment.Center,
        ToolTip = "Ara",
    };

    /// <summary>Left: the page's own actions; right: the search box, then the grid tools.</summary>
    protected static FrameworkElement GridHeader(TextBox searchBox, UIElement[] left, params UIElement[] right)
    {
        var header = new Grid { Margin = new Thickness(0, 0, 0, 12) };
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var leftBar = Toolbar(left);
        var rightBar = Toolbar(right);
        Grid.SetColumn(searchBox, 2);
        Grid.SetColumn(rightBar, 3);
        header.Children.Add(leftBar);
        header.Children.Add(searchBox);
        header.Children.Add(rightBar);
        return header;
    }

    protected static FrameworkElement GridHeader(TextBox searchBox, UIElement left, params UIElement[] right)
        => GridHeader(searchBox, new[] { left }, right);

    public static StackPanel Toolbar(params UIElement[] items)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        foreach (var item in items) panel.Children.Add(item);
        return panel;
    }

    public static ButtonAdv ActionButton(string icon, string text) => Shape(new ButtonAdv(), icon, text);

    /// <summary>A button that drops down a menu with one entry per item.</summary>
    public static SplitButtonAdv DropDownButton(string icon, string text, params (string Icon, string Text, RoutedEventHandler Click)[] items)
    {
        var menu = new ContextMenu();
        foreach (var (itemIcon, itemText, click) in items)
        {
            var menuItem = new MenuItem { Header = itemText, Icon = new TextBlock { Text = itemIcon } };
            menuItem.Click += click;
            menu.Items.Add(menuItem);
        }
        return Shape(new SplitButtonAdv { ContextMenu = menu }, icon, text + " ▾");
    }

    private static T Shape<T>(T button, string icon, string text) where T : Button
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal };
        content.Children.Add(new TextBlock { Text = icon, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center });
        content.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
        button.Content = content;
        button.Height = 32;
        button.MinWidth = 32;
        button.Padding = new Thickness(10, 0, 10, 0);
        button.Margin = new Thickness(0, 0, 6, 0);
        button.VerticalAlignment = VerticalAlignment.Center;
        return button;
    }

    /// <summary>Shows the table in the grid; the search box, when given, filters its rows as it is typed in.</summary>
    protected static void BindGrid(SfDataGrid grid, DataTable table, TextBox? searchBox = null)
    {
        grid.ItemsSource = table.DefaultView;
        if (searchBox is null) return;
        // A page binds again on every load: the handler is added once and filters whatever view the
        // grid shows at that moment.
        if (!ReferenceEquals(searchBox.Tag, grid))
        {
            searchBox.Tag = grid;
            searchBox.TextChanged += (_, _) => Filter(grid.ItemsSource as DataView, searchBox.Text);
        }
        Filter(table.DefaultView, searchBox.Text);
    }

    /// <summary>Keeps the rows in which any column contains the text (case-insensitive).</summary>
    private static void Filter(DataView? view, string text)
    {
        if (view is null) return;
        if (string.IsNullOrWhiteSpace(text)) { view.RowFilter = string.Empty; return; }
        var pattern = string.Concat(text.Trim().Select(c => c is '*' or '%' or '[' or ']' ? $"[{c}]" : c == '\'' ? "''" : c.ToString()));
        view.RowFilter = string.Join(" OR ", view.Table!.Columns.Cast<DataColumn>()
            .Select(c => $"CONVERT([{c.ColumnName.Replace("]", "\\]")}], 'System.String') LIKE '%{pattern}%'"));
    }

    /// <summary>The selected row's ID, or null when no row with an ID is selected.</summary>
    protected static int? SelectedId(SfDataGrid grid)
        => grid.SelectedItem is DataRowView row && row.Row.Table.Columns.Contains("ID") && row["ID"] is not DBNull
            ? Convert.ToInt32(row["ID"])
            : null;

    protected static bool ConfirmDelete(string message)
        => MessageBox.Show(message, "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;

    protected static ButtonAdv RefreshButton(Func<Task> reload)
    {
        var button = ActionButton("↻", "Yenile");
        button.Click += async (_, _) => await reload();
        return button;
    }

    /// <summary>Drops down one check per grid column; unchecking one hides that column.</summary>
    protected static ButtonAdv ColumnButton(SfDataGrid grid)
    {
        var button = ActionButton("☰", "Kolonlar");
        button.Click += (_, _) =>
        {
            var menu = new ContextMenu { PlacementTarget = button, Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom };
            foreach (var column in ((DataGrid)grid).Columns)
            {
                var item = new MenuItem { Header = column.Header, IsCheckable = true, IsChecked = column.Visibility == Visibility.Visible, StaysOpenOnClick = true };
                item.Click += (_, _) => column.Visibility = item.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                menu.Items.Add(item);
            }
            menu.IsOpen = menu.Items.Count > 0;
        };
        return button;
    }

    /// <summary>Prints the rows the grid shows (after the search), in its visible columns, as a table.</summary>
    protected ButtonAdv PrintButton(SfDataGrid grid, string title)
    {
        var button = ActionButton("⎙", "Yazdır");
        button.Click += (_, _) =>
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true) return;
            var (columns, rows) = GridData(grid);
            var table = new Table { CellSpacing = 0, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0.5) };
            foreach (var _ in columns) table.Columns.Add(new TableColumn());
            var group = new TableRowGroup();
            group.Rows.Add(PrintRow(columns, FontWeights.SemiBold));
            foreach (var row in rows) group.Rows.Add(PrintRow(row.Select(v => Convert.ToString(v) ?? string.Empty), FontWeights.Normal));
            table.RowGroups.Add(group);
            var document = new FlowDocument(new Paragraph(new Run(title)) { FontSize = 16, FontWeight = FontWeights.Bold })
            {
                FontSize = 10,
                FontFamily = new FontFamily("Segoe UI"),
                PagePadding = new Thickness(40),
                PageWidth = dialog.PrintableAreaWidth,
                PageHeight = dialog.PrintableAreaHeight,
                ColumnWidth = dialog.PrintableAreaWidth,
            };
            document.Blocks.Add(table);
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, title);
            PublishMessage(title + " yazdırıldı.");
        };
        return button;
    }

    private static TableRow PrintRow(IEnumerable<string> cells, FontWeight weight)
    {
        var row = new TableRow();
        foreach (var cell in cells)
            row.Cells.Add(new TableCell(new Paragraph(new Run(cell))) { FontWeight = weight, Padding = new Thickness(3), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
        return row;
    }

    protected ButtonAdv ExportButton(SfDataGrid grid, string title)
    {
        var button = ActionButton("⇩", "Excel");
        button.Click += (_, _) => ExportGrid(grid, title);
        return button;
    }

    /// <summary>Saves the rows the grid shows, in its visible columns, as an Excel file the user names.</summary>
    protected void ExportGrid(SfDataGrid grid, string fileName)
    {
        var dialog = new SaveFileDialog { Title = "Excel'e Aktar", Filter = "Excel Dosyası (*.xlsx)|*.xlsx", FileName = fileName + ".xlsx" };
        if (dialog.ShowDialog() != true) return;
        var (columns, rows) = GridData(grid);
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add(fileName.Length > 31 ? fileName[..31] : fileName);
        for (var c = 0; c < columns.Length; c++) sheet.Cell(1, c + 1).Value = columns[c];
        for (var r = 0; r < rows.Count; r++)
            for (var c = 0; c < columns.Length; c++)
                sheet.Cell(r + 2, c + 1).Value = XLCellValue.FromObject(rows[r][c] is DBNull ? null : rows[r][c]);
        sheet.Row(1).Style.Font.Bold = true;
        sheet.Columns().AdjustToContents();
        workbook.SaveAs(dialog.FileName);
        PublishMessage($"Excel dosyası kaydedildi: {dialog.FileName} ({rows.Count} kayıt)");
    }

    /// <summary>
    /// The table's columns less those hidden in the grid, and the rows of its view (so the search
    /// filter applies). Read from the view, not the grid's columns, since a grid never shown has
    /// generated none.
    /// </summary>
    private static (string[] Columns, List<object?[]> Rows) GridData(SfDataGrid grid)
    {
        if (grid.ItemsSource is not DataView view || view.Table is null) return (Array.Empty<string>(), new List<object?[]>());
        var hidden = ((DataGrid)grid).Columns.Where(c => c.Visibility != Visibility.Visible).Select(c => c.SortMemberPath).ToHashSet();
        var columns = view.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(n => !hidden.Contains(n)).ToArray();
        var rows = view.Cast<DataRowView>().Select(r => columns.Select(n => (object?)r[n]).ToArray()).ToList();
        return (columns, rows);
    }
}
