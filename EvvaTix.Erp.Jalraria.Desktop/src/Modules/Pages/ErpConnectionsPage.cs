/*
 * Read-only summary page of the stored database and ERP connection settings, with a toolbar to
 * open the setup wizard, show a hint about the settings menu, or refresh. The constructor builds
 * the three buttons and the toolbar once, then calls BuildContent, which reads the settings store
 * and builds a fresh scroll view of titled sections, colored badges and two-column key/value
 * grids. A successful wizard run and the refresh button both call BuildContent again, so each
 * rebuild rereads the store and moves the single toolbar instance into the new panel. Status text
 * goes out only through the pub callback.
 */
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class ErpConnectionsPage : UserControl
{
    private readonly Action<string> _pub;
    private readonly FrameworkElement _toolbar;
    /// <summary>
    /// The store is created with the page and read again on every rebuild, so edits saved elsewhere
    /// show up after a refresh.
    /// </summary>
    private readonly ApplicationSettingsStore _store = new();

    public ErpConnectionsPage(Action<string> pub)
    {
        // A null callback becomes a no-op, so the handlers can call _pub without checking for
        // null.
        _pub = pub ?? (_ => { });

        var wizardBtn = ModulePageBase.ActionButton("⚙", "Kurulum Sihirbazını Aç");
        var configBtn = ModulePageBase.ActionButton("✎", "Uygulama Ayarlarına Git");
        var refreshBtn = ModulePageBase.ActionButton("↻", "Yenile");

        wizardBtn.Click += (_, _) =>
        {
            var dlg = new SetupWizardWindow { Owner = Window.GetWindow(this) };
            // ShowDialog returns a nullable bool; only an explicit true reloads the view, so a
            // cancelled or closed wizard leaves the current content as it is.
            if (dlg.ShowDialog() == true)
            {
                _pub("Veritabanı ayarları güncellendi.");
                BuildContent();
            }
        };
        // This button only publishes a hint; it does not navigate anywhere.
        configBtn.Click += (_, _) =>
        {
            _pub("Uygulama ayarları için sol menüden 'Ayarlar' seçiniz.");
        };
        refreshBtn.Click += (_, _) => BuildContent();

        // The toolbar is built once and reused by every rebuild, which is why BuildContent has to
        // detach it from the previous panel.
        _toolbar = ModulePageBase.Toolbar(new UIElement[] { wizardBtn, configBtn, refreshBtn });
        BuildContent();
    }

    /// <summary>
    /// Rereads settings and replaces the whole content tree; the shared toolbar moves from the
    /// previous panel into the new one.
    /// </summary>
    private void BuildContent()
    {
        var s = _store.Read();

        var scroll = new ScrollViewer();
        var panel = new StackPanel { Margin = new Thickness(24), MaxWidth = 800 };
        scroll.Content = panel;

        // The old panel still holds the toolbar, and an element can have only one parent, so it is
        // taken out of the old panel first.
        (_toolbar.Parent as Panel)?.Children.Remove(_toolbar);
        panel.Children.Add(_toolbar);
        panel.Children.Add(SectionTitle("Kesinti Takip Veritabanı"));
        panel.Children.Add(InfoGrid(new[]
        {
            ("Sunucu", s.ServerName),
            ("Port", s.KestakipPort),
            ("Veritabanı", s.KestakipDatabaseName),
            ("Sağlayıcı", s.KestakipProvider.ToString()),
            ("Kimlik Doğrulama", s.UseIntegratedSecurity ? "Windows (Integrated)" : "SQL — " + s.SqlUserName)
        }));

        panel.Children.Add(SectionTitle("ERP Bağlantısı"));

        // Any mode other than WebService is shown as an SQL connection, with the SqlErp fields.
        var isWs = s.ErpConnectionMode == ErpConnectionMode.WebService;
        panel.Children.Add(Badge(
            isWs ? "Web Servis" : "SQL Bağlantı",
            isWs ? "#27AE60" : "#1E408A"));

        if (!isWs)
        {
            panel.Children.Add(InfoGrid(new[]
            {
                ("ERP Sistemi", s.ErpType.ToDisplayString()),
                ("Sunucu", s.SqlErp.ServerName),
                ("Port", s.SqlErp.Port),
                ("Veritabanı", s.SqlErp.DatabaseName),
                ("Kimlik Doğrulama", s.SqlErp.UseIntegratedSecurity ? "Windows (Integrated)" : "SQL — " + s.SqlErp.UserName)
            }));
        }
        else
        {
            panel.Children.Add(InfoGrid(new[]
            {
                ("ERP Sistemi", s.ErpType.ToDisplayString()),
                ("Base URL", s.WebServiceErp.BaseUrl),
                ("Firma Kodu", s.WebServiceErp.CompanyCode),
                ("Kullanıcı", s.WebServiceErp.UserName),
                ("API Key", Mask(s.WebServiceErp.ApiKey)),
                ("API Secret", Mask(s.WebServiceErp.ApiSecret)),
                ("Token URL", string.IsNullOrWhiteSpace(s.WebServiceErp.TokenUrl) ? "—" : s.WebServiceErp.TokenUrl)
            }));
        }

        panel.Children.Add(SectionTitle("ERP Kaynak İsimleri"));
        panel.Children.Add(InfoGrid(new[]
        {
            ("Personel Listesi View", s.PayrollEarningsViewName),
            ("Personel Bilgi View", s.PayrollInfoViewName),
            ("Puantaj Tablosu", s.PayrollMonthlyTableName),
            ("KYK Tanım Tablosu", s.PayrollDefinitionTableName)
        }));

        panel.Children.Add(SectionTitle("Hesaplama Ayarları"));
        panel.Children.Add(Badge(
            s.IncludeTip2InCalculation ? "TIP=2 ek ödemeler kesintiye DAHİL" : "TIP=2 ek ödemeler kesintiye DAHİL DEĞİL",
            s.IncludeTip2InCalculation ? "#27AE60" : "#E67E22"));

        panel.Children.Add(SectionTitle("Doküman Saklama"));
        panel.Children.Add(InfoGrid(new[]
        {
            ("Klasör", s.DocumentStoragePath)
        }));

        // Assigning Content replaces the previous tree in one step; the old panel is left without
        // the toolbar, which was moved out above.
        Content = scroll;
    }

    private static TextBlock SectionTitle(string t) => new()
    {
        Text = t,
        FontSize = 14,
        FontWeight = FontWeights.SemiBold,
        Margin = new Thickness(0, 20, 0, 8)
    };

    /// <summary>
    /// The hex string is parsed by the WPF ColorConverter and cast to Color; the badge is
    /// left-aligned so it sizes to its text rather than stretching across the panel.
    /// </summary>
    private static Border Badge(string text, string hexColor)
    {
        var rgb = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hexColor);
        return new Border
        {
            Background = new System.Windows.Media.SolidColorBrush(rgb),
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(10, 4, 10, 4),
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalAlignment = HorizontalAlignment.Left,
            Child = new TextBlock
            {
                Text = text,
                Foreground = System.Windows.Media.Brushes.White,
                FontWeight = FontWeights.SemiBold
            }
        };
    }

    /// <summary>
    /// Builds a two-column grid, a fixed 200-pixel label column and a star-sized value column,
    /// adding one auto-height row per tuple. For three tuples, rows 0, 1 and 2 are created, each
    /// holding a label in column 0 and a value in column 1.
    /// </summary>
    private static Grid InfoGrid(IEnumerable<(string key, string val)> rows)
    {
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 4) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var i = 0;
        foreach (var (key, val) in rows)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lbl = new TextBlock
            {
                Text = key,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 16, 6),
                Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(80, 80, 80))
            };
            var valTb = new TextBlock
            {
                Text = string.IsNullOrWhiteSpace(val) ? "—" : val,
                Margin = new Thickness(0, 0, 0, 6),
                TextWrapping = TextWrapping.Wrap
            };

            Grid.SetRow(lbl, i); grid.Children.Add(lbl);
            Grid.SetRow(valTb, i); Grid.SetColumn(valTb, 1); grid.Children.Add(valTb);
            i++;
        }
        return grid;
    }

    /// <summary>
    /// Shows at most the first four characters, followed by up to twelve asterisks. For example,
    /// "ABCDEFGH" becomes "ABCD****", a 30-character value becomes "ABCD" plus 12 asterisks so its
    /// length is not revealed, "abc" becomes "***", and a null or blank value becomes a dash.
    /// </summary>
    private static string Mask(string value) =>
        string.IsNullOrWhiteSpace(value) ? "—"
        : value.Length > 4 ? value[..4] + new string('*', Math.Min(value.Length - 4, 12))
        : new string('*', value.Length);
}
