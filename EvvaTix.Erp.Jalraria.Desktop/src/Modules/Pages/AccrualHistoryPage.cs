/*
 * Lists accrual periods and runs actions on the period selected in that list. Each export or
 * report action reads Yil and Ay from the selected row and stops with a message if either is
 * blank; otherwise it calls the data or accrual service with those strings. The payment export
 * builds a grid that is never shown, only to hand the rows to ExportGrid. The comparison report
 * opens in a separate window owned by the page's window. Deletion also needs the row's ID and a
 * confirmation, refuses periods older than three months, and then reloads the list.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Tools.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class AccrualHistoryPage : ModulePageBase
{
    private readonly AccrualService  _accrualService;
    private readonly SfDataGrid      _grid = WhiteGrid();
    private readonly TextBox         _searchBox = SearchBox();

    public AccrualHistoryPage(KestakipDataService ds, AccrualService accrualService, Action<string> pub)
        : base(ds, pub)
    {
        _accrualService = accrualService;

        // Each drop-down entry starts its own async action. All three entries depend on a selected
        // row in _grid.
        var exportSplit = DropDownButton("⇩", "Dışa Aktar",
            ("⇩", "Ödeme Listesi Excel",        async (_, _) => await PaymentExportAsync()),
            ("⇩", "Netsis Dosyalarını Aktar",   async (_, _) => await NetsisExportAsync()),
            ("⌕", "Netsis Karşılaştırma Raporu", async (_, _) => await ShowComparisonAsync()));

        var deleteButton = ActionButton("×", "Dönemi Sil");
        deleteButton.Click += async (_, _) => await DeletePeriodAsync();

        var root = Root();
        root.Children.Add(GridHeader(_searchBox, new[] { exportSplit },
            deleteButton, ColumnButton(_grid), PrintButton(_grid, "HakedisGecmisleri"),
            ExportButton(_grid, "HakedisGecmisleri"), RefreshButton(LoadAsync)));
        Grid.SetRow(_grid, 1);
        root.Children.Add(_grid);
        Content = root;
        // The list is reloaded every time Loaded fires.
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync()
    {
        try
        {
            BindGrid(_grid, await DataService.GetAccrualHistoryAsync(), _searchBox);
            PublishMessage("Hakediş geçmişleri yüklendi.");
        }
        catch (Exception ex) { PublishMessage("Hakediş geçmişi hatası: " + ex.Message); }
    }

    private async Task PaymentExportAsync()
    {
        // With no selection, or a selected item that is not a DataRowView, the action stops with a
        // message before any service call.
        if (_grid.SelectedItem is not DataRowView row)
        {
            PublishMessage("Ödeme listesi için bir dönem seçiniz.");
            return;
        }

        // A DBNull value becomes an empty string through ToString, so the blank check below
        // catches it as well.
        var yil = row["Yil"]?.ToString() ?? string.Empty;
        var ay  = row["Ay"]?.ToString() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(yil) || string.IsNullOrWhiteSpace(ay))
        {
            PublishMessage("Seçili dönemin yıl/ay bilgisi okunamadı.");
            return;
        }

        try
        {
            PublishMessage("Ödeme listesi hazırlanıyor... " + yil + "/" + ay);
            var dt = await DataService.GetOdemeListesiAsync(yil, ay);
            // A fresh grid that is never displayed carries the payment rows to ExportGrid. The
            // history grid keeps its contents and selection, and the file name includes year and
            // month.
            var tempGrid = WhiteGrid();
            tempGrid.ItemsSource = dt.DefaultView;
            ExportGrid(tempGrid, "OdemeListesi_" + yil + "_" + ay);
            PublishMessage($"Ödeme listesi dışa aktarıldı. {dt.Rows.Count} kayıt.");
        }
        catch (Exception ex) { PublishMessage("Ödeme listesi hatası: " + ex.Message); }
    }

    private async Task NetsisExportAsync()
    {
        if (_grid.SelectedItem is not DataRowView row)
        {
            PublishMessage("Netsis dosyası oluşturmak için bir dönem seçiniz.");
            return;
        }

        var yil = row["Yil"]?.ToString() ?? string.Empty;
        var ay  = row["Ay"]?.ToString() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(yil) || string.IsNullOrWhiteSpace(ay))
        {
            PublishMessage("Seçili dönemin yıl/ay bilgisi okunamadı.");
            return;
        }

        try
        {
            PublishMessage("Netsis dosyaları oluşturuluyor... " + yil + "/" + ay);
            await _accrualService.ExportNetsisFilesAsync(yil, ay);
            // The folder named in the message is month followed by year, the same form the
            // calculation page reports.
            PublishMessage("Netsis dosyaları oluşturuldu: DonemCikti/" + ay + yil + "/");
        }
        catch (Exception ex) { PublishMessage("Netsis export hatası: " + ex.Message); }
    }

    private async Task ShowComparisonAsync()
    {
        if (_grid.SelectedItem is not DataRowView row)
        {
            PublishMessage("Karşılaştırma raporu için bir dönem seçiniz.");
            return;
        }

        var yil = row["Yil"]?.ToString() ?? string.Empty;
        var ay  = row["Ay"]?.ToString() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(yil) || string.IsNullOrWhiteSpace(ay))
        {
            PublishMessage("Seçili dönemin yıl/ay bilgisi okunamadı.");
            return;
        }

        try
        {
            PublishMessage("Karşılaştırma raporu yükleniyor... " + yil + "/" + ay);
            var dt = await DataService.GetErpComparisonReportAsync(yil, ay);

            var reportGrid = WhiteGrid();
            // Bound without a search box, since the report window shows only the grid.
            BindGrid(reportGrid, dt);

            var window = new Window
            {
                Title                 = "ERP Karşılaştırma Raporu — " + yil + "/" + ay,
                Width                 = 1100,
                Height                = 650,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner                 = Window.GetWindow(this),
                Content               = reportGrid
            };
            // Show is non-modal and returns at once. Owner keeps the window centred over, and tied
            // to, the page's window.
            window.Show();

            PublishMessage($"Karşılaştırma raporu açıldı. {dt.Rows.Count} kayıt.");
        }
        catch (Exception ex) { PublishMessage("Karşılaştırma raporu hatası: " + ex.Message); }
    }

    private async Task DeletePeriodAsync()
    {
        // Both must hold: the selection is a DataRowView, and SelectedId returns an int ID for it.
        if (_grid.SelectedItem is not DataRowView row || SelectedId(_grid) is not int accrualPeriodId)
        { PublishMessage("Silmek için bir hakediş dönemi seçiniz."); return; }
        if (!ConfirmDelete("Seçili hakediş dönemini hesaplama kayıtlarıyla birlikte silmek istiyor musunuz?")) return;

        // If the Yil or Ay column is absent, the value is an empty string. The age check below is
        // then skipped and the delete receives the empty strings.
        var yil = row.Row.Table.Columns.IndexOf("Yil") >= 0 ? row["Yil"]?.ToString() ?? "" : "";
        var ay  = row.Row.Table.Columns.IndexOf("Ay")  >= 0 ? row["Ay"]?.ToString()  ?? "" : "";

        if (int.TryParse(yil, out var y) && int.TryParse(ay, out var a))
        {
            var donemTarihi = new DateTime(y, a, 1);
            // The first day of the period is compared with today minus three months. Example:
            // three months back is refused unless today is the 1st, where the two dates are equal;
            // two months back is allowed.
            if (donemTarihi < DateTime.Today.AddMonths(-3))
            {
                PublishMessage("Geçmiş dönem silinemez.");
                return;
            }
        }

        try
        {
            await DataService.DeleteAccrualPeriodAsync(accrualPeriodId, yil, ay);
            // Reloads the list so the deleted period disappears from the grid.
            await LoadAsync();
            PublishMessage("Hakediş dönemi hesaplama dahil silindi.");
        }
        catch (Exception ex) { PublishMessage("Dönem silme hatası: " + ex.Message); }
    }
}
