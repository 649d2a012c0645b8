/*
 * Page that runs a manual ERP employee sync and lists the sync history in a searchable grid. The
 * grid loads when the page is loaded and again after each refresh or sync run. A sync reads the
 * employee list, writes a history row recording success with the row count or failure with the
 * exception message, and then reloads the grid.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class ManualSyncPage : ModulePageBase
{
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();

    public ManualSyncPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        var syncButton = ActionButton("↻", "Senkronize Et");
        syncButton.Click += async (_, _) => await RunSyncAsync();
        var root = Root();
        root.Children.Add(GridHeader(_searchBox, new UIElement[] { syncButton }, new UIElement[] { ColumnButton(_grid), PrintButton(_grid, "SenkronizasyonGecmisi"), ExportButton(_grid, "SenkronizasyonGecmisi"), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        Loaded += async (_, _) => await LoadAsync();
    }
    private async Task LoadAsync() { BindGrid(_grid, await DataService.GetSyncHistoryAsync(), _searchBox); PublishMessage("Senkronizasyon geçmişi yüklendi."); }
    private async Task RunSyncAsync()
    {
        // The dialog defaults to No, so only an explicit Yes starts the sync.
        if (MessageBox.Show("ERP personel verileri şimdi senkronize edilsin mi?", "Manuel Senkronizasyon", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;
        // The start time is taken before the read, so the history row covers the whole duration of
        // the ERP call.
        var start = DateTime.Now;
        try
        {
            var data = await DataService.GetEmployeesAsync();
            await DataService.SaveSyncHistoryAsync(Environment.UserName, start, DateTime.Now, "Başarılı", "ERP personel listesi okundu.", data.Rows.Count);
            PublishMessage($"Senkronizasyon tamamlandı. Okunan personel: {data.Rows.Count}");
        }
        catch (Exception ex)
        {
            // On failure, the history row stores the exception message and a count of 0, and the
            // grid is reloaded after the catch in both cases.
            await DataService.SaveSyncHistoryAsync(Environment.UserName, start, DateTime.Now, "Hata", ex.Message, 0);
            PublishMessage("Senkronizasyon hatası: " + ex.Message);
        }
        await LoadAsync();
    }
}
