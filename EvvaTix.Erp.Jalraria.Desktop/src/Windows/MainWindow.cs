/*
 * Lays out the main window as a fixed sidebar, a content area and a status line, and switches
 * pages from the sidebar. BuildMenu turns each NavigationCatalog entry into a button and records
 * it in _menuButtons. A click calls Navigate, which highlights that button, asks CreatePage for a
 * new page instance and writes the entry's title to the status line through Publish. The same
 * Publish method and the two data services are handed to the pages, so pages share them and the
 * status line.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Application.Navigation;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Modules;
using EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// The main window: a sidebar built from NavigationCatalog (its groups and order), the page of the
/// chosen key in the content area, and the status line every page writes to through its
/// <c>pub</c> callback. The first catalog entry (the dashboard) opens at start.
/// </summary>
public sealed class MainWindow : Window
{
    /// <summary>
    /// Handed to each page CreatePage builds, so those pages share the same service instances.
    /// </summary>
    private readonly KestakipDataService _dataService;
    private readonly AccrualService _accrualService;
    private readonly ContentControl _content = new();
    private readonly TextBlock _status = new() { Margin = new Thickness(12, 6, 12, 6), TextTrimming = TextTrimming.CharacterEllipsis };
    /// <summary>
    /// Keyed by catalog key; if two entries shared a key, both buttons would show but only the last
    /// would be recorded and highlighted.
    /// </summary>
    private readonly Dictionary<string, Button> _menuButtons = new();
    /// <summary>
    /// Static, so every window instance shares the two brushes.
    /// </summary>
    private static readonly Brush SidebarBrush = new SolidColorBrush(Color.FromRgb(30, 64, 138));
    private static readonly Brush SelectedBrush = new SolidColorBrush(Color.FromRgb(52, 94, 178));

    public MainWindow(KestakipDataService dataService, AccrualService accrualService)
    {
        _dataService = dataService;
        _accrualService = accrualService;
        Title = "Kesinti Takip";
        Width = 1366;
        Height = 820;
        MinWidth = 1024;
        MinHeight = 640;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = new SolidColorBrush(Color.FromRgb(245, 247, 250));

        var root = new Grid();
        // Column 0 is the 250-pixel sidebar and column 1 takes the rest; row 0 takes the height
        // left over by the auto-sized status row 1.
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var sidebar = new ScrollViewer { Content = BuildMenu(), Background = SidebarBrush, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // Spanning both rows lets the sidebar run the full height while the status bar sits only
        // under the content column.
        Grid.SetRowSpan(sidebar, 2);
        root.Children.Add(sidebar);
        Grid.SetColumn(_content, 1);
        root.Children.Add(_content);
        var statusBar = new Border
        {
            Child = _status,
            Background = Brushes.White,
            BorderBrush = (Brush)System.Windows.Application.Current.Resources["BorderBrush"],
            BorderThickness = new Thickness(0, 1, 0, 0),
        };
        Grid.SetColumn(statusBar, 1);
        Grid.SetRow(statusBar, 1);
        root.Children.Add(statusBar);
        Content = root;

        // Must run after BuildMenu, which is called while building the sidebar, since Navigate
        // highlights buttons found in _menuButtons.
        Navigate(NavigationCatalog.Items[0].Key);
    }

    /// <summary>Catalog entries are kept adjacent per group, so a header goes in wherever the group changes.</summary>
    private StackPanel BuildMenu()
    {
        var menu = new StackPanel { Margin = new Thickness(0, 16, 0, 16) };
        menu.Children.Add(new TextBlock { Text = "Kesinti Takip", FontSize = 20, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(18, 0, 18, 12) });
        // A header is added whenever Group differs from the previous entry's, so groups A, A, B, A
        // give headers A, B, A; starting at null gives the first entry's group a header.
        string? group = null;
        foreach (var item in NavigationCatalog.Items)
        {
            if (item.Group != group)
            {
                group = item.Group;
                menu.Children.Add(new TextBlock { Text = group.ToUpperInvariant(), FontSize = 11, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White, Opacity = 0.6, Margin = new Thickness(18, 14, 18, 4) });
            }
            // Entries whose IsEnabled is false still appear but cannot be clicked.
            var button = new Button
            {
                Content = item.Title,
                IsEnabled = item.IsEnabled,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(18, 7, 18, 7),
                Foreground = Brushes.White,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Cursor = System.Windows.Input.Cursors.Hand,
            };
            // Copied into a local so each click handler keeps its own entry's key.
            var key = item.Key;
            button.Click += (_, _) => Navigate(key);
            _menuButtons[key] = button;
            menu.Children.Add(button);
        }
        return menu;
    }

    private void Navigate(string key)
    {
        // Resets every button and highlights the one for key; a key with no button leaves none
        // highlighted.
        foreach (var (itemKey, button) in _menuButtons) button.Background = itemKey == key ? SelectedBrush : Brushes.Transparent;
        var page = CreatePage(key);
        // Keys CreatePage does not map give null, which is shown as a gray placeholder instead of
        // a page.
        _content.Content = page ?? new TextBlock { Text = "Bu sayfa henüz hazır değil.", Margin = new Thickness(24), Foreground = Brushes.Gray };
        // The status shows the catalog title, or the raw key when no entry has it.
        Publish(NavigationCatalog.Items.FirstOrDefault(i => i.Key == key)?.Title ?? key);
    }

    /// <summary>
    /// Prefixes the local time, for example 14:05:09 followed by two spaces and the message.
    /// </summary>
    private void Publish(string message) => _status.Text = $"{DateTime.Now:HH:mm:ss}  {message}";

    /// <summary>The page for a catalog key; a new page each time, so it loads its data afresh.</summary>
    private UIElement? CreatePage(string key) => key switch
    {
        "accrual-calculation" => new AccrualCalculationPage(_dataService, _accrualService, Publish),
        "accrual-history" => new AccrualHistoryPage(_dataService, _accrualService, Publish),
        "deduction-types" => new SimpleDefinitionPage(_dataService, Publish, DefinitionKind.DeductionTypes),
        "enforcement-offices" => new SimpleDefinitionPage(_dataService, Publish, DefinitionKind.EnforcementOffice),
        "erp-connections" => new ErpConnectionsPage(Publish),
        "manual-sync" => new ManualSyncPage(_dataService, Publish),
        "sync-history" => new SyncHistoryPage(_dataService, Publish),
        "users" => new UsersPage(_dataService, Publish),
        "license-activation" => new AboutPage(),
        // Nothing holds a dashboard or an audit log: the title page and the sync history stand for them.
        "dashboard" => new AboutPage(),
        "audit-logs" => new SyncHistoryPage(_dataService, Publish),
        "deduction-case-list" => new DeductionCaseListPage(_dataService, Publish),
        "case-transfer" => new CaseTransferPage(_dataService, Publish),
        "employee-deduction-report" => new ReportPage(_dataService, Publish, "PersonelKesintiDosyalari", () => _dataService.GetPersonnelTrackingCasesAsync(false)),
        "payment-list-report" => new PeriodReportPage(_dataService, Publish, "OdemeListesi", _dataService.GetOdemeListesiAsync),
        "deduction-control-report" => new PeriodReportPage(_dataService, Publish, "KesintiKontrolRaporu", _dataService.GetErpComparisonReportAsync),
        "erp-comparison-report" => new PeriodReportPage(_dataService, Publish, "ErpKarsilastirmaRaporu", _dataService.GetErpComparisonReportAsync),
        "employees" => new ReportPage(_dataService, Publish, "Personeller", _dataService.GetEmployeesAsync),
        "enforcement-office-bank-accounts" => new EnforcementOfficeBanksPage(_dataService, Publish),
        "application-settings" => new ApplicationSettingsPage(Publish),
        _ => null,
    };
}
