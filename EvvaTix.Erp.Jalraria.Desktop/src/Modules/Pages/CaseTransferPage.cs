/*
 * Asks for an old and a new file number and confirms the copy with the user. It then calls the
 * data service to copy the case and reports success or the error message through the message
 * callback.
 */
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Transfer ("virman"): copies a deduction case under a new file number through the database
/// procedure that CopyDeductionCaseAsync runs.
/// </summary>
public sealed class CaseTransferPage : ModulePageBase
{
    private readonly TextBox _oldFileNo = new();
    private readonly TextBox _newFileNo = new();
    public CaseTransferPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        var copy = ActionButton("⇄", "Dosyayı Kopyala");
        copy.Click += async (_, _) => await CopyAsync();
        var grid = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(grid, 0, "Eski Dosya No", _oldFileNo);
        BankAccountDialog.AddRow(grid, 1, "Yeni Dosya No", _newFileNo);
        var panel = new StackPanel { Margin = new Thickness(24), MaxWidth = 640, HorizontalAlignment = HorizontalAlignment.Left };
        panel.Children.Add(grid); panel.Children.Add(Toolbar(copy));
        Content = panel;
    }
    private async Task CopyAsync()
    {
        // Both numbers are trimmed first, so input made only of spaces counts as empty and stops
        // at the next check.
        var oldNo = _oldFileNo.Text.Trim(); var newNo = _newFileNo.Text.Trim();
        if (oldNo.Length == 0 || newNo.Length == 0) { PublishMessage("Eski ve yeni dosya numarasını giriniz."); return; }
        // No is the default button, and any answer other than Yes cancels without touching the
        // database.
        if (MessageBox.Show($"{oldNo} numaralı dosya {newNo} numarasıyla kopyalansın mı?", "Virman / Dosya Kopyalama", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;
        // An exception from the copy becomes a status message. The success message is published
        // only after the call completes.
        try { await DataService.CopyDeductionCaseAsync(oldNo, newNo); PublishMessage($"{oldNo} dosyası {newNo} olarak kopyalandı."); }
        catch (Exception ex) { PublishMessage("Kopyalama hatası: " + ex.Message); }
    }
}
