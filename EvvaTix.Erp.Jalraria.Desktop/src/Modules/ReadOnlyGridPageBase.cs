/*
 * Base page that shows a read-only grid filled by a loader delegate. The constructor builds a
 * header with the search box, subclass buttons and grid tools above the grid. LoadAsync runs the
 * loader when the page loads and whenever refresh is clicked.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using Syncfusion.UI.Xaml.Grid;
using Grid = System.Windows.Controls.Grid;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

public abstract class ReadOnlyGridPageBase : ModulePageBase
{
    private readonly Func<Task<DataTable>> _loader;
    private readonly string _title;
    private readonly SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();

    protected ReadOnlyGridPageBase(KestakipDataService ds, Action<string> pub, string title, Func<Task<DataTable>> loader) : base(ds, pub)
    {
        _loader = loader; _title = title;
        var root = Root();
        root.Children.Add(GridHeader(_searchBox, LeftButtons(), ColumnButton(_grid), PrintButton(_grid, _title), ExportButton(_grid, _title), RefreshButton(LoadAsync)));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid);
        Content = root;
        Loaded += async (_, _) => await LoadAsync();
    }
    /// <summary>
    /// Subclasses override this to add buttons to the header; by default none are added.
    /// </summary>
    protected virtual Button[] LeftButtons() => Array.Empty<Button>();
    protected async Task LoadAsync()
    {
        // A failure in the loader or in binding is reported through PublishMessage with its
        // message rather than escaping the async Loaded handler.
        try { BindGrid(_grid, await _loader(), _searchBox); PublishMessage("Veriler yüklendi."); }
        catch (Exception ex) { PublishMessage(ex.Message); }
    }
}
