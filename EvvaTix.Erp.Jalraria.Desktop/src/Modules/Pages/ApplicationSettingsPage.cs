/*
 * Shows and edits a small set of stored application settings in one form. The constructor builds
 * the form and fills it from the settings store. The reload button reads the store again. Save
 * checks the folder, reads the store afresh, replaces only the fields this page shows and writes
 * the result back. Every outcome is reported through the message callback.
 */
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Security;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// The settings that no wizard edits: the TIP=2 calculation switch, the document folder and the
/// ERP source names. Saving rereads the stored settings, so database and ERP values stay as they are.
/// </summary>
public sealed class ApplicationSettingsPage : UserControl
{
    private readonly Action<string> _pub;
    /// <summary>
    /// Both Load and Save read this store; Save reads it again instead of reusing the object that
    /// Load got.
    /// </summary>
    private readonly ApplicationSettingsStore _store = new();
    private readonly CheckBox _includeTip2 = new() { Content = "TIP=2 ek ödemeler kesintiye dahil edilsin" };
    private readonly TextBox _documentFolder = new(), _earningsView = new(), _infoView = new(), _monthlyTable = new(), _definitionTable = new();

    public ApplicationSettingsPage(Action<string> pub)
    {
        // A null callback becomes one that does nothing, so Save and the other handlers can call
        // _pub without checking it.
        _pub = pub ?? (_ => { });
        var browse = ModulePageBase.ActionButton("…", "Klasör");
        // The folder dialog starts in the typed folder only when that folder exists. A cancelled
        // dialog leaves the text unchanged.
        browse.Click += (_, _) => { var dialog = new Microsoft.Win32.OpenFolderDialog(); if (System.IO.Directory.Exists(_documentFolder.Text)) dialog.InitialDirectory = _documentFolder.Text; if (dialog.ShowDialog() == true) _documentFolder.Text = dialog.FolderName; };
        var save = ModulePageBase.ActionButton("✓", "Kaydet"); save.Click += (_, _) => Save();
        // Reload replaces any unsaved edits with the stored values.
        var reload = ModulePageBase.ActionButton("↻", "Yenile"); reload.Click += (_, _) => Load();
        var grid = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(grid, 0, "Hesaplama", _includeTip2);
        BankAccountDialog.AddRow(grid, 1, "Doküman Klasörü", _documentFolder);
        // The browse button sits in row 1 next to the folder box, in the third column.
        Grid.SetRow(browse, 1); Grid.SetColumn(browse, 2); grid.Children.Add(browse);
        BankAccountDialog.AddRow(grid, 2, "Personel Listesi View", _earningsView);
        BankAccountDialog.AddRow(grid, 3, "Personel Bilgi View", _infoView);
        BankAccountDialog.AddRow(grid, 4, "Puantaj Tablosu", _monthlyTable);
        BankAccountDialog.AddRow(grid, 5, "KYK Tanım Tablosu", _definitionTable);
        var panel = new StackPanel { Margin = new Thickness(24), MaxWidth = 800, HorizontalAlignment = HorizontalAlignment.Left };
        panel.Children.Add(grid); panel.Children.Add(ModulePageBase.Toolbar(save, reload));
        Content = new ScrollViewer { Content = panel };
        // Fields are filled once here; later changes to the store show only after a reload.
        Load();
    }

    private void Load()
    {
        var s = _store.Read();
        _includeTip2.IsChecked = s.IncludeTip2InCalculation;
        _documentFolder.Text = s.DocumentStoragePath;
        _earningsView.Text = s.PayrollEarningsViewName; _infoView.Text = s.PayrollInfoViewName;
        _monthlyTable.Text = s.PayrollMonthlyTableName; _definitionTable.Text = s.PayrollDefinitionTableName;
    }

    private void Save()
    {
        // An empty or whitespace-only folder stops the save before the store is read, so nothing
        // is written.
        if (string.IsNullOrWhiteSpace(_documentFolder.Text)) { _pub("Doküman klasörünü giriniz."); return; }
        // Starting from a fresh read keeps every setting this page has no field for; only the six
        // values below are replaced.
        var s = _store.Read();
        // An indeterminate check box counts as unchecked.
        s.IncludeTip2InCalculation = _includeTip2.IsChecked == true;
        // Surrounding spaces are removed from every text before it is stored.
        s.DocumentStoragePath = _documentFolder.Text.Trim();
        s.PayrollEarningsViewName = _earningsView.Text.Trim(); s.PayrollInfoViewName = _infoView.Text.Trim();
        s.PayrollMonthlyTableName = _monthlyTable.Text.Trim(); s.PayrollDefinitionTableName = _definitionTable.Text.Trim();
        _store.Write(s);
        // The confirmation is published only after Write returns.
        _pub("Ayarlar kaydedildi.");
    }
}
