/*
 * Lists deduction cases in a searchable grid with add, edit and delete buttons. Add and edit open
 * DeductionCaseWindow modally and reload the grid only when that window reports a save. Delete
 * asks first, soft-deletes the selected row by its id and reloads the list.
 */
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Deduction case list; add and edit open the case editor window, removal uses the soft delete.
/// </summary>
public sealed class DeductionCaseListPage : ModulePageBase
{
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();
    public DeductionCaseListPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        var add = ActionButton("+", "Yeni Dosya"); var edit = ActionButton("✎", "Düzenle"); var del = ActionButton("×", "Sil");
        add.Click += async (_, _) => await EditAsync(null);
        // Edit needs a selected row that has an id; without one it only shows a message.
        edit.Click += async (_, _) => { if (SelectedId(_grid) is int id) await EditAsync(id); else PublishMessage("Düzenlemek için bir dosya seçiniz."); };
        del.Click += async (_, _) => await DeleteAsync();
        var root = Root(); root.Children.Add(GridHeader(_searchBox, new UIElement[] { add, edit, del }, new UIElement[] { ColumnButton(_grid), PrintButton(_grid, "KesintiDosyalari"), ExportButton(_grid, "KesintiDosyalari"), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        // The grid is filled when the page is loaded, not in the constructor.
        Loaded += async (_, _) => await LoadAsync();
    }
    /// <summary>
    /// The search box is bound again to each freshly read table.
    /// </summary>
    private async Task LoadAsync() { BindGrid(_grid, await DataService.GetDeductionCasesAsync(), _searchBox); PublishMessage("Kesinti dosyaları yüklendi."); }
    private async Task EditAsync(int? id)
    {
        // A null id opens the window for a new case. A cancelled or closed window does not return
        // true, so the grid is not reloaded.
        if (new DeductionCaseWindow(DataService, PublishMessage, id) { Owner = Window.GetWindow(this) }.ShowDialog() != true) return;
        await LoadAsync(); PublishMessage("Kesinti dosyası kaydedildi.");
    }
    private async Task DeleteAsync()
    {
        var id = SelectedId(_grid);
        if (id is null) { PublishMessage("Silmek için bir dosya seçiniz."); return; }
        if (!ConfirmDelete("Seçili kesinti dosyasını silmek istiyor musunuz?")) return;
        // The soft delete names the case table and the id. The list is then reloaded so the
        // removed case disappears.
        await DataService.SoftDeleteAsync("ATA_T_ICRADOSYA_KESTAKIP", id.Value); await LoadAsync(); PublishMessage("Kesinti dosyası silindi.");
    }
}
