/*
 * Lists the bank accounts of the enforcement offices in a searchable grid. Add and edit show
 * BankAccountDialog, which only collects the values; the page then writes them with SaveBankAsync
 * and reloads. Delete asks first, soft-deletes the selected id and reloads the list.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Bank accounts of the enforcement offices; add and edit go through BankAccountDialog, removal
/// through the soft delete used on the definition pages.
/// </summary>
public sealed class EnforcementOfficeBanksPage : ModulePageBase
{
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();
    public EnforcementOfficeBanksPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        var add = ActionButton("+", "Ekle"); var edit = ActionButton("✎", "Düzenle"); var del = ActionButton("×", "Sil");
        add.Click += async (_, _) => await EditAsync(null);
        // Edit needs a selected row that has an id; without one it only shows a message.
        edit.Click += async (_, _) => { if (SelectedId(_grid) is int id) await EditAsync(id); else PublishMessage("Düzenlemek için bir banka hesabı seçiniz."); };
        del.Click += async (_, _) => await DeleteAsync();
        var root = Root(); root.Children.Add(GridHeader(_searchBox, new UIElement[] { add, edit, del }, new UIElement[] { ColumnButton(_grid), PrintButton(_grid, "IcraDairesiBankalari"), ExportButton(_grid, "IcraDairesiBankalari"), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        // The grid is filled when the page is loaded, not in the constructor.
        Loaded += async (_, _) => await LoadAsync();
    }
    private async Task LoadAsync() { BindGrid(_grid, await DataService.GetEnforcementOfficeBanksAsync(), _searchBox); PublishMessage("Banka hesapları yüklendi."); }
    private async Task EditAsync(int? id)
    {
        // Add starts from an empty dialog; edit prefills from the selected row, whose id was passed.
        var row = id.HasValue ? _grid.SelectedItem as DataRowView : null;
        // The office list is read from the database each time the dialog opens, so offices added
        // in the meantime are offered.
        var dialog = new BankAccountDialog(DataService, await DataService.GetEnforcementOfficesAsync(), row) { Owner = Window.GetWindow(this) };
        // Nothing is written when the dialog is cancelled.
        if (dialog.ShowDialog() != true) return;
        // A null id makes this an insert; an id updates that account.
        await DataService.SaveBankAsync(id, dialog.OfficeId, dialog.BankTitle, dialog.Iban, dialog.AccountNumber);
        await LoadAsync(); PublishMessage("Banka hesabı kaydedildi.");
    }
    private async Task DeleteAsync()
    {
        var id = SelectedId(_grid);
        if (id is null) { PublishMessage("Silmek için bir banka hesabı seçiniz."); return; }
        if (!ConfirmDelete("Seçili banka hesabını silmek istiyor musunuz?")) return;
        // The soft delete names the bank table and the id. The grid is then reloaded so the
        // removed account disappears.
        await DataService.SoftDeleteAsync("ATA_T_ICRADAIRESIBANKA_KESTAKIP", id.Value); await LoadAsync(); PublishMessage("Banka hesabı silindi.");
    }
}
