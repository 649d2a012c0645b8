/*
 * Read-only page that lists the sync history in a searchable grid with column, print, export and
 * refresh tools. The rows load when the page is loaded and again on each refresh.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;
using System.Windows;
using System.Windows.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class SyncHistoryPage : ModulePageBase
{
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();
    public SyncHistoryPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        // An empty action array leaves the header with no add, edit or delete buttons.
        var root = Root(); root.Children.Add(GridHeader(_searchBox, Array.Empty<Syncfusion.Windows.Tools.Controls.SplitButtonAdv>(), new UIElement[] { ColumnButton(_grid), PrintButton(_grid, "SenkronizasyonGecmisi"), ExportButton(_grid, "SenkronizasyonGecmisi"), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        Loaded += async (_, _) => await LoadAsync();
    }
    private async Task LoadAsync() { BindGrid(_grid, await DataService.GetSyncHistoryAsync(), _searchBox); PublishMessage("Senkronizasyon geçmişi yüklendi."); }
}
