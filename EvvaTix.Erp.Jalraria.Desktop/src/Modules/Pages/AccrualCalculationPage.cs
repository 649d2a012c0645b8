/*
 * Runs the monthly accrual calculation for a chosen period and lets the user close that period.
 * The constructor builds a header row above a grid; the row holds the period box, the
 * single-person option and the action buttons. It also adds a dimming overlay that is shown while
 * long awaits run. On load the grid shows the data service's preview for the period. Hesapla first
 * offers to delete an earlier calculation for the same year and month, then fills _hesaplananListe
 * from AccrualService and shows it; Kaydet saves that list through SavePeriodAsync. The remaining
 * buttons export Netsis files, the grid or a payment list, all using the year and month read from
 * the period combo box at click time.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Tools.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Each action reads SelectedYil and SelectedAy when it runs, so it acts on the period that is
/// selected at that moment rather than one remembered from an earlier step.
/// </summary>
public sealed class AccrualCalculationPage : ModulePageBase
{
    private readonly AccrualService              _accrualService;
    private readonly SfDataGrid                  _grid;
    private readonly TextBox                     _searchBox;
    private readonly ComboBox                    _periodBox;
    private readonly CheckBox                    _singleBox;
    /// <summary>
    /// Items are strings of the form TC|AdSoyad built by LoadPersonelAsync; SelectedTc reads the
    /// part before the first '|'.
    /// </summary>
    private readonly ComboBox                    _personelBox;
    /// <summary>
    /// A full-page layer stacked above the page content; it stays collapsed except between
    /// ShowOverlay and HideOverlay.
    /// </summary>
    private readonly Grid                        _overlayGrid;
    private readonly TextBlock                   _overlayMessage;
    /// <summary>
    /// Holds the last calculation result. KaydetAsync refuses to run while this is empty, and it is
    /// cleared after a successful save so the same list cannot be saved twice, and when another
    /// period is picked so it cannot be saved under a month it was not calculated for.
    /// </summary>
    private List<AccrualBaslik>                  _hesaplananListe = new();

    public AccrualCalculationPage(KestakipDataService ds, AccrualService accrualService, Action<string> pub)
        : base(ds, pub)
    {
        _accrualService = accrualService;
        _grid           = WhiteGrid();
        _searchBox      = SearchBox();
        _periodBox      = new ComboBox { Width = 140, Height = 32, Margin = new Thickness(0, 0, 10, 0) };
        _singleBox      = new CheckBox { Content = "Personel Tekli İşlem", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 14, 0) };
        _personelBox    = new ComboBox { Width = 200, Height = 32, Margin = new Thickness(0, 0, 10, 0), Visibility = Visibility.Collapsed };
        _overlayGrid    = new Grid();
        _overlayMessage = new TextBlock();
        SeedPeriods();
        // The handler is attached after SeedPeriods, so the initial selection does not trigger it.
        // Every later period change empties the list, and Kaydet then asks for Hesapla first.
        _periodBox.SelectionChanged += (_, _) => _hesaplananListe = new List<AccrualBaslik>();

        _singleBox.Checked += async (_, _) =>
        {
            _personelBox.Visibility = Visibility.Visible;
            // The employee list is reloaded each time the box is ticked: earlier items are cleared
            // and the selection resets to the first entry.
            await LoadPersonelAsync();
        };
        // Unticking only hides the combo box and keeps its selection, but SelectedTc ignores that
        // selection while the box is unticked.
        _singleBox.Unchecked += (_, _) => _personelBox.Visibility = Visibility.Collapsed;

        var hesaplaBtn = ActionButton("∑",  "Hesapla");
        var kaydetBtn  = ActionButton("✓",  "Kaydet (Dönemi Kapat)");
        var netsisBtn  = ActionButton("⇩",  "Netsis Dosya Aktar");
        var excelBtn   = ActionButton("⇩",  "Excel Aktar");
        var odemeBtn   = ActionButton("⇩",  "Ödeme Listesi");

        hesaplaBtn.Click += async (_, _) => await HesaplaAsync();
        kaydetBtn.Click  += async (_, _) => await KaydetAsync();
        netsisBtn.Click  += async (_, _) => await NetsisExportAsync();
        // Exports whatever the grid holds at that moment: the preview, the calculation result or
        // the payment list.
        excelBtn.Click   += (_, _) => ExportGrid(_grid, "BorcHakedisHesaplama");
        odemeBtn.Click   += async (_, _) => await OdemeListesiAsync();

        _periodBox.VerticalAlignment   = VerticalAlignment.Center;
        _personelBox.VerticalAlignment = VerticalAlignment.Center;

        var lbl = new TextBlock { Text = "Hesaplama Dönemi", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
        var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        right.Children.Add(_singleBox);
        right.Children.Add(lbl);
        right.Children.Add(_periodBox);
        right.Children.Add(_personelBox);
        right.Children.Add(hesaplaBtn);
        right.Children.Add(kaydetBtn);
        right.Children.Add(netsisBtn);
        right.Children.Add(excelBtn);
        right.Children.Add(odemeBtn);

        var wrapper = new Grid();
        var root = Root();
        // Refreshing shows the preview again but leaves _hesaplananListe intact, so Kaydet still
        // saves the last calculation.
        root.Children.Add(GridHeader(_searchBox, right,
            ColumnButton(_grid), PrintButton(_grid, "BorcHakedisHesaplama"),
            ExportButton(_grid, "BorcHakedisHesaplama"), RefreshButton(PreviewAsync)));
        Grid.SetRow(_grid, 1);
        root.Children.Add(_grid);

        wrapper.Children.Add(root);
        // The overlay is added after root in the same grid cell, so it is drawn on top and covers
        // the whole page while visible.
        wrapper.Children.Add(BuildOverlay());

        Content = wrapper;
        // Loaded can fire again when the page re-enters the visual tree, and the preview is
        // reloaded each time.
        Loaded += async (_, _) => await PreviewAsync();
    }

    private UIElement BuildOverlay()
    {
        _overlayMessage.FontSize              = 18;
        _overlayMessage.FontWeight            = FontWeights.SemiBold;
        _overlayMessage.Foreground            = Brushes.White;
        _overlayMessage.HorizontalAlignment   = HorizontalAlignment.Center;
        _overlayMessage.VerticalAlignment     = VerticalAlignment.Center;
        _overlayMessage.TextAlignment         = TextAlignment.Center;

        var spinner = new TextBlock
        {
            Text                = "⏳",
            FontSize            = 36,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin              = new Thickness(0, 0, 0, 16)
        };

        var inner = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment   = VerticalAlignment.Center
        };
        inner.Children.Add(spinner);
        inner.Children.Add(_overlayMessage);

        var panel = new Border
        {
            Background          = new SolidColorBrush(Color.FromRgb(30, 64, 138)),
            CornerRadius        = new CornerRadius(12),
            Padding             = new Thickness(40, 32, 40, 32),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment   = VerticalAlignment.Center,
            Child               = inner
        };

        // Alpha 180 of 255 dims the page while keeping it visible. The overlay starts collapsed so
        // the page stays usable until an operation calls ShowOverlay.
        _overlayGrid.Background = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
        _overlayGrid.Visibility = Visibility.Collapsed;
        _overlayGrid.Children.Add(panel);

        return _overlayGrid;
    }

    /// <summary>
    /// Callers pair this with HideOverlay in a finally block, so the overlay is removed even when
    /// the awaited work throws.
    /// </summary>
    private void ShowOverlay(string message)
    {
        _overlayMessage.Text        = message;
        _overlayGrid.Visibility     = Visibility.Visible;
    }

    private void HideOverlay()
    {
        _overlayGrid.Visibility = Visibility.Collapsed;
    }

    private void SeedPeriods()
    {
        // Adds fifteen entries, oldest first, from twelve months before the current month to two
        // months after, as invariant yyyy-MM strings.
        var now = DateTime.Today;
        for (var i = -12; i <= 2; i++)
        {
            var value = now.AddMonths(i);
            _periodBox.Items.Add(value.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture));
        }
        // Selecting by a string works because the same format and culture produce a string equal
        // to an item already in the list.
        _periodBox.SelectedItem = now.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Falls back to the current month when nothing is selected.
    /// </summary>
    private string SelectedPeriod =>
        _periodBox.SelectedItem?.ToString()
        ?? DateTime.Today.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Splitting a yyyy-MM value at '-' gives the year, then the month with its leading zero kept.
    /// If the value has no '-', the whole string becomes the year and the month falls back to the
    /// current month as two digits.
    /// </summary>
    private string SelectedYil => SelectedPeriod.Split('-')[0];
    private string SelectedAy  => SelectedPeriod.Split('-').Length > 1
                                    ? SelectedPeriod.Split('-')[1]
                                    : DateTime.Today.Month.ToString("00",
                                        System.Globalization.CultureInfo.InvariantCulture);

    private async Task LoadPersonelAsync()
    {
        try
        {
            _personelBox.Items.Clear();
            // Each row yields one item, TC and AdSoyad joined by '|'. If loading fails, the box is
            // left empty and a message is published.
            var dt = await DataService.GetEmployeesAsync();
            foreach (DataRow row in dt.Rows)
                _personelBox.Items.Add($"{row["TC"]}|{row["AdSoyad"]}");
            if (_personelBox.Items.Count > 0) _personelBox.SelectedIndex = 0;
        }
        catch (Exception ex) { PublishMessage("Personel listesi yüklenemedi: " + ex.Message); }
    }

    /// <summary>
    /// Returns null unless single-person mode is ticked and the selected text contains '|'. For an
    /// item "X|Name" it returns "X".
    /// </summary>
    private string? SelectedTc()
    {
        if (_singleBox.IsChecked != true || _personelBox.SelectedItem is null) return null;
        var val = _personelBox.SelectedItem.ToString() ?? "";
        return val.Contains('|') ? val.Split('|')[0] : null;
    }

    private async Task PreviewAsync()
    {
        try
        {
            // The preview receives the whole period string, while the other actions pass year and
            // month separately.
            var dt = await DataService.GetAccrualCalculationPreviewAsync(SelectedPeriod);
            BindGrid(_grid, dt, _searchBox);
            PublishMessage("Dönem önizlemesi yüklendi. Hesapla butonuna basınız.");
        }
        catch (Exception ex) { PublishMessage("Hata: " + ex.Message); }
    }

    private async Task HesaplaAsync()
    {
        try
        {
            // If this check fails, the error ends the calculation before anything is deleted or
            // calculated.
            if (await DonemHesaplamaVarMiAsync())
            {
                // No is the default button, so pressing Enter keeps the old calculation and
                // returns without touching any data.
                var yanit = MessageBox.Show(
                    SelectedYil + "/" + SelectedAy + " dönemi için daha önce hesaplama yapılmış.\n\n" +
                    "Eski hesaplama verileri silinip yeniden hesaplansın mı?",
                    "Önceki Hesaplama Bulundu",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

                if (yanit != MessageBoxResult.Yes) return;

                ShowOverlay("Eski veriler temizleniyor...\n" + SelectedYil + "/" + SelectedAy);
                // The old data for the same year and month is deleted, and the delete finishes
                // before the calculation starts.
                await DataService.DeleteHakedisVerileriAsync(SelectedYil, SelectedAy);
            }

            ShowOverlay("Hesaplanıyor...\n" + SelectedYil + "/" + SelectedAy);
            PublishMessage("Hesaplanıyor...");

            // SelectedTc() is null unless single-person mode has a valid selection. The result
            // replaces any earlier list, so Kaydet saves only this calculation.
            _hesaplananListe = await _accrualService.CalculateAsync(SelectedYil, SelectedAy, SelectedTc());
            var dt = BuildResultTable(_hesaplananListe);
            BindGrid(_grid, dt, _searchBox);

            // Example: two rows with ToplamTutar 100.50 and 200 give 300.50, which N2 formats with
            // two decimals in the current culture.
            var toplam = _hesaplananListe.Sum(b => b.ToplamTutar);
            PublishMessage($"Hesaplama tamamlandı. {_hesaplananListe.Count} dosya, toplam: {toplam:N2} TL");
        }
        catch (Exception ex) { PublishMessage("Hesaplama hatası: " + ex.Message); }
        finally { HideOverlay(); }
    }

    private async Task KaydetAsync()
    {
        if (_hesaplananListe.Count == 0)
        {
            PublishMessage("Önce Hesapla butonuna basınız.");
            return;
        }

        // No is the default answer here too, so a hasty Enter leaves the period open.
        var confirm = MessageBox.Show(
            $"{SelectedYil}/{SelectedAy} dönemi kapatılsın mı?\nBu işlem geri alınamaz.",
            "Dönem Kapatma", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

        if (confirm != MessageBoxResult.Yes) return;

        try
        {
            ShowOverlay("Dönem kapatılıyor...\n" + SelectedYil + "/" + SelectedAy);
            PublishMessage("Dönem kapatılıyor...");

            // Saves the list from the last Hesapla; picking another period since then has cleared
            // it, so the period selected now is the one it was calculated for.
            var periodId = await _accrualService.SavePeriodAsync(SelectedYil, SelectedAy, _hesaplananListe);

            _hesaplananListe = new List<AccrualBaslik>();
            // Reloads the preview for the same period, so the grid stops showing the list that was
            // just saved.
            await PreviewAsync();

            PublishMessage($"Dönem kapatıldı. Dönem ID: {periodId}. Netsis dosyaları oluşturuldu.");
        }
        catch (Exception ex) { PublishMessage("Dönem kapatma hatası: " + ex.Message); }
        finally { HideOverlay(); }
    }

    private async Task NetsisExportAsync()
    {
        try
        {
            ShowOverlay("Netsis dosyaları oluşturuluyor...\n" + SelectedYil + "/" + SelectedAy);
            // Works from year and month alone and does not depend on _hesaplananListe.
            await _accrualService.ExportNetsisFilesAsync(SelectedYil, SelectedAy);
            // The folder named in the message is built month first, then year, with no separator.
            PublishMessage("Netsis dosyaları oluşturuldu: DonemCikti/" + SelectedAy + SelectedYil + "/");
        }
        catch (Exception ex) { PublishMessage("Netsis export hatası: " + ex.Message); }
        finally { HideOverlay(); }
    }

    private async Task OdemeListesiAsync()
    {
        try
        {
            ShowOverlay("Ödeme listesi hazırlanıyor...");
            // The query runs while the overlay covers the page.
            var dt = await DataService.GetOdemeListesiAsync(SelectedYil, SelectedAy);
            // The overlay is hidden before binding and export. The finally call repeats this
            // without effect and also covers a failed query.
            HideOverlay();
            // The payment list replaces the grid contents and stays visible after the export.
            // _hesaplananListe is untouched, so Kaydet still saves the last calculation.
            BindGrid(_grid, dt, _searchBox);
            ExportGrid(_grid, "OdemeListesi");
            PublishMessage("Ödeme listesi dışa aktarıldı.");
        }
        catch (Exception ex) { PublishMessage("Ödeme listesi hatası: " + ex.Message); }
        finally { HideOverlay(); }
    }

    private async Task<bool> DonemHesaplamaVarMiAsync()
    {
        // try_cast to int on both sides makes '03' and '3' match. A value that cannot convert
        // becomes null and matches no row. Only existence matters, so top 1 is enough.
        const string sql = """
            select top 1 ID
            from dbo.ATA_T_HESAPDONEMHAKEDIS_KESTAKIP
            where try_cast(YIL as int) = try_cast(@yil as int)
              and try_cast(AY  as int) = try_cast(@ay  as int)
            """;
        var dt = await DataService.QueryAsync(sql, new Dictionary<string, object?>
        {
            ["@yil"] = SelectedYil,
            ["@ay"]  = SelectedAy
        });
        return dt.Rows.Count > 0;
    }

    /// <summary>
    /// Column order must match the argument order of Rows.Add below. An empty list gives a table
    /// with columns but no rows, which binds as an empty grid.
    /// </summary>
    private static DataTable BuildResultTable(List<AccrualBaslik> liste)
    {
        var dt = new DataTable();
        dt.Columns.Add("SicilNo",           typeof(string));
        dt.Columns.Add("AdSoyad",           typeof(string));
        dt.Columns.Add("DosyaNo",           typeof(string));
        dt.Columns.Add("DosyaTip",          typeof(string));
        dt.Columns.Add("Sira",              typeof(string));
        dt.Columns.Add("ToplamDosyaTutari", typeof(decimal));
        dt.Columns.Add("ToplamOdenen",      typeof(decimal));
        dt.Columns.Add("Kalan",             typeof(decimal));
        dt.Columns.Add("ToplamTutar",       typeof(decimal));

        foreach (var b in liste)
            dt.Rows.Add(b.SicilNo, b.AdSoyad, b.DosyaNo, b.DosyaTip, b.Sira,
                b.ToplamDosyaTutari, b.ToplamOdenen, b.Kalan, b.ToplamTutar);

        return dt;
    }
}
