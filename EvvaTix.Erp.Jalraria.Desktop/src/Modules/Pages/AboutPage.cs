/*
 * Builds an about page showing the running assembly version, license state and expiry, and
 * activation contact details, plus a button that checks for and installs updates. The visual tree
 * is built once in the constructor around value text blocks held in fields. Each time the control
 * raises Loaded, those blocks are refilled from the settings store and a fresh license validation.
 * The update flow runs through awaited calls on the UI thread, keeps the button disabled while it
 * works, and reports every stage through a single status line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Modules;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using Syncfusion.Windows.Tools.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class AboutPage : UserControl
{
    private readonly ApplicationSettingsStore _store = new();
    private readonly LocalClientLicenseService _licenseService = new();

    /// <summary>
    /// These value blocks start empty. CreateContent places them into rows, and only LoadInfo gives
    /// them text, so layout and data loading share them through these fields.
    /// </summary>
    private readonly TextBlock _versionText      = new();
    private readonly TextBlock _licenseStatus    = new();
    private readonly TextBlock _licenseExpiry    = new();
    private readonly TextBlock _companyText      = new();
    private readonly TextBlock _erpTypeText      = new();
    private readonly TextBlock _authorizedText   = new();
    private readonly TextBlock _phoneText        = new();
    private readonly TextBlock _emailText        = new();
    /// <summary>
    /// Stays collapsed until the first update check makes it visible.
    /// </summary>
    private readonly TextBlock _updateStatus     = new() { Visibility = Visibility.Collapsed };
    private readonly ButtonAdv _updateButton     = ModulePageBase.ActionButton("↻", "Güncelleme Kontrol Et");

    public AboutPage()
    {
        Content = CreateContent();
        // Loaded can fire again when the page is re-attached to the visual tree, so the values are
        // re-read on each load rather than captured once.
        Loaded += (_, _) => LoadInfo();
    }

    private UIElement CreateContent()
    {
        // Failures inside the update check are caught within CheckUpdateAsync itself, so this
        // async handler normally has no exception to let escape.
        _updateButton.Click += async (_, _) => await CheckUpdateAsync();

        var scroll = new ScrollViewer();
        var panel = new StackPanel
        {
            Margin = new Thickness(40),
            MaxWidth = 680,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        scroll.Content = panel;

        panel.Children.Add(new TextBlock
        {
            Text = "Calritix İş Uygulamaları",
            FontSize = 26,
            FontWeight = FontWeights.Bold,
            Margin = new Thickness(0, 0, 0, 2),
            Foreground = (Brush)System.Windows.Application.Current.Resources["PrimaryTextBrush"],
        });

        panel.Children.Add(new TextBlock
        {
            Text = "Kesinti Takip",
            FontSize = 14,
            Foreground = (Brush)System.Windows.Application.Current.Resources["SecondaryTextBrush"],
            Margin = new Thickness(0, 0, 0, 32),
        });

        // Versiyon + Güncelleme
        panel.Children.Add(SectionTitle("Sürüm Bilgisi"));
        // Each value block may sit in only one row, because InfoRow makes it a child of the
        // returned grid and a WPF element can have just one logical parent.
        panel.Children.Add(InfoRow("Uygulama Sürümü", _versionText));
        panel.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 10, 0, 0),
            Children = { _updateButton },
        });
        _updateStatus.Margin = new Thickness(0, 8, 0, 0);
        _updateStatus.TextWrapping = TextWrapping.Wrap;
        panel.Children.Add(_updateStatus);

        // Lisans
        panel.Children.Add(SectionTitle("Lisans"));
        panel.Children.Add(InfoRow("Durum", _licenseStatus));
        panel.Children.Add(InfoRow("Geçerlilik", _licenseExpiry));

        // Aktivasyon Bilgileri
        panel.Children.Add(SectionTitle("Aktivasyon Bilgileri"));
        panel.Children.Add(InfoRow("Firma", _companyText));
        panel.Children.Add(InfoRow("Yetkili", _authorizedText));
        panel.Children.Add(InfoRow("Telefon", _phoneText));
        panel.Children.Add(InfoRow("E-Posta", _emailText));
        panel.Children.Add(InfoRow("ERP Sistemi", _erpTypeText));

        // Altbilgi
        panel.Children.Add(new Separator { Margin = new Thickness(0, 24, 0, 16) });
        panel.Children.Add(new TextBlock
        {
            Text = $"© {DateTime.Now.Year} Calritix İş Uygulamaları. Tüm hakları saklıdır.",
            FontSize = 11,
            Foreground = (Brush)System.Windows.Application.Current.Resources["SecondaryTextBrush"],
        });

        return scroll;
    }

    private void LoadInfo()
    {
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        _versionText.Text = version is not null ? $"{version.Major}.{version.Minor}.{version.Build}" : "—";

        var settings = _store.Read();
        // Validation runs again on every load, so the status reflects the license as it stands at
        // that moment.
        var result = _licenseService.Validate();

        if (result.AllowsUse)
        {
            _licenseStatus.Text = "✓ Aktif";
            _licenseStatus.Foreground = new SolidColorBrush(Color.FromRgb(22, 101, 52));
        }
        else
        {
            _licenseStatus.Text = "✗ Aktif Değil";
            _licenseStatus.Foreground = new SolidColorBrush(Color.FromRgb(153, 27, 27));
        }

        if (result.ExpiresAt is { } exp)
        {
            var local = exp.ToLocalTime();
            // The cast truncates toward zero. With 10.9 days left it shows 10, with 0.6 days left
            // it gives 0 and takes the expired wording, and past dates give negative values.
            var daysLeft = (int)(local - DateTimeOffset.Now).TotalDays;
            _licenseExpiry.Text = daysLeft > 0 ? $"{local:dd.MM.yyyy}  ({daysLeft} gün kaldı)" : $"{local:dd.MM.yyyy}  (Süresi doldu)";
            // Any value at or below 14, including negative ones, gets the warning color. The
            // no-expiry branch below leaves the foreground as it was.
            _licenseExpiry.Foreground = daysLeft <= 14
                ? new SolidColorBrush(Color.FromRgb(180, 83, 9))
                : new SolidColorBrush(Color.FromRgb(30, 30, 30));
        }
        else
        {
            _licenseExpiry.Text = "Süresiz";
        }

        // Firma: Ünvan + Ad birlikte
        _companyText.Text   = FormatField(settings.ActivationCompanyTitle, settings.ActivationCompanyName);
        _authorizedText.Text = string.IsNullOrWhiteSpace(settings.ActivationAuthorizedPerson) ? "—" : settings.ActivationAuthorizedPerson;
        _phoneText.Text      = string.IsNullOrWhiteSpace(settings.ActivationPhone)            ? "—" : settings.ActivationPhone;
        _emailText.Text      = string.IsNullOrWhiteSpace(settings.ActivationEmail)            ? "—" : settings.ActivationEmail;
        _erpTypeText.Text    = settings.ErpType.ToDisplayString();
    }

    private async Task CheckUpdateAsync()
    {
        // The button stays disabled for the whole check. It is re-enabled on the up-to-date,
        // declined and failing paths, but not once a download proceeds to restart.
        _updateButton.IsEnabled = false;
        _updateStatus.Visibility = Visibility.Visible;
        SetUpdateStatus("⏳ Kontrol ediliyor...", Color.FromRgb(30, 64, 175));

        try
        {
            var updateManager = new Velopack.UpdateManager("https://update.calritix.example/kestakip");
            // A null result means no release newer than the installed one was found.
            var newVersion = await updateManager.CheckForUpdatesAsync();

            if (newVersion is null)
            {
                SetUpdateStatus("✓ Uygulama güncel.", Color.FromRgb(22, 101, 52));
                _updateButton.IsEnabled = true;
                return;
            }

            SetUpdateStatus(
                $"Yeni sürüm mevcut: {newVersion.TargetFullRelease.Version}",
                Color.FromRgb(146, 64, 14));

            var result = MessageBox.Show(
                $"Yeni sürüm mevcut: {newVersion.TargetFullRelease.Version}\n\n" +
                $"Şimdi güncellensin mi? (Uygulama yeniden başlayacak)",
                "Güncelleme Mevcut",
                MessageBoxButton.YesNo,
                MessageBoxImage.Information,
                MessageBoxResult.Yes);

            // Closing the dialog counts the same as No: the update is skipped and the button comes
            // back.
            if (result != MessageBoxResult.Yes)
            {
                _updateButton.IsEnabled = true;
                return;
            }

            SetUpdateStatus("⏳ İndiriliyor...", Color.FromRgb(30, 64, 175));
            await updateManager.DownloadUpdatesAsync(newVersion);
            // This applies the downloaded package and restarts the process, so in the normal case
            // control does not come back to this page.
            updateManager.ApplyUpdatesAndRestart(newVersion);
        }
        catch (Exception ex)
        {
            // Only the exception message is shown, in the same color used for an inactive license.
            SetUpdateStatus("✗ " + ex.Message, Color.FromRgb(153, 27, 27));
            _updateButton.IsEnabled = true;
        }
    }

    private void SetUpdateStatus(string text, Color color)
    {
        _updateStatus.Text = text;
        _updateStatus.Foreground = new SolidColorBrush(color);
        // Setting visibility here as well means any caller can reveal the status line without
        // doing so itself.
        _updateStatus.Visibility = Visibility.Visible;
    }

    private static string FormatField(params string[] parts)
    {
        // Null and whitespace parts are filtered before joining: ("A", "B") gives "A / B", ("A",
        // null) gives "A", and two blanks give an empty join that turns into the dash.
        var joined = string.Join(" / ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
        return string.IsNullOrWhiteSpace(joined) ? "—" : joined;
    }

    private static TextBlock SectionTitle(string text) =>
        new()
        {
            Text = text,
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 24, 0, 12),
        };

    /// <summary>
    /// Builds a two-column row with a fixed 150-unit label column, so labels line up across every
    /// row while values take the remaining width.
    /// </summary>
    private static Grid InfoRow(string label, TextBlock valueBlock)
    {
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 8) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var lbl = new TextBlock
        {
            Text = label,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(Color.FromRgb(80, 80, 80)),
        };
        // This changes the caller's own block, setting wrapping and placing it in column 1, while
        // the label stays in the default column 0.
        valueBlock.TextWrapping = TextWrapping.Wrap;

        Grid.SetColumn(valueBlock, 1);
        grid.Children.Add(lbl);
        grid.Children.Add(valueBlock);

        return grid;
    }
}
