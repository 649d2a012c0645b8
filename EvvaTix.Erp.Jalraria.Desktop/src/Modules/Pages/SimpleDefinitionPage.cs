/*
 * Grid page for one of two simple definition lists, chosen by the DefinitionKind passed in.
 * DeductionTypes selects deduction types; any other kind is handled as enforcement offices for
 * loading, export names and the soft-delete table. Add, edit and delete open the matching dialog
 * or confirmation, call the data service, then reload the grid and publish a status message.
 * Deduction types are edited through a single text field, while offices use their own dialog with
 * name, city, phone, email and contact fields.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class SimpleDefinitionPage : ModulePageBase
{
    private readonly DefinitionKind _kind;
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();
    public SimpleDefinitionPage(KestakipDataService ds, Action<string> pub, DefinitionKind kind) : base(ds, pub)
    {
        _kind = kind;
        var add = ActionButton("+", "Ekle"); var edit = ActionButton("✎", "Düzenle"); var del = ActionButton("×", "Sil");
        // Edit passes the selected row's id; when nothing is selected that id is null, and the
        // call takes the same path as Ekle.
        add.Click += async (_, _) => await EditAsync(null); edit.Click += async (_, _) => await EditAsync(SelectedId(_grid)); del.Click += async (_, _) => await DeleteAsync();
        var tableName = kind == DefinitionKind.DeductionTypes ? "KesintiTipleri" : "IcraDaireleri";
        var root = Root();
        root.Children.Add(GridHeader(_searchBox, new UIElement[] { add, edit, del }, new UIElement[] { ColumnButton(_grid), PrintButton(_grid, tableName), ExportButton(_grid, tableName), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync() { var data = _kind == DefinitionKind.DeductionTypes ? await DataService.GetDeductionTypesAsync() : await DataService.GetEnforcementOfficesAsync(); BindGrid(_grid, data, _searchBox); PublishMessage("Tanım verileri yüklendi."); }

    private async Task EditAsync(int? id)
    {
        // Offices are matched explicitly here and routed to their own dialog; every other kind
        // goes on to the single-field deduction-type editor.
        if (_kind == DefinitionKind.EnforcementOffice) { await EditOfficeAsync(id); return; }
        // The current text is prefilled only when an id is given, so adding starts from an empty
        // field.
        var existing = id.HasValue ? _grid.SelectedItem as System.Data.DataRowView : null;
        var dialog = new SingleTextEditDialog("Kesinti Tipi", existing?["KesintiTip"]?.ToString() ?? "") { Owner = Window.GetWindow(this) };
        if (dialog.ShowDialog() != true) return;
        await DataService.SaveDeductionTypeAsync(id, dialog.Value); await LoadAsync(); PublishMessage("Kayıt kaydedildi.");
    }

    private async Task EditOfficeAsync(int? id)
    {
        // The dialog receives whatever row is currently selected, and the id decides whether the
        // save targets an existing record or passes null.
        var dialog = new EnforcementOfficeDialog(_grid.SelectedItem as System.Data.DataRowView) { Owner = Window.GetWindow(this) };
        if (dialog.ShowDialog() != true) return;
        await DataService.SaveEnforcementOfficeAsync(id, dialog.OfficeName, dialog.City, dialog.Phone, dialog.Email, dialog.ContactPerson);
        await LoadAsync(); PublishMessage("İcra dairesi kaydedildi.");
    }
    private async Task DeleteAsync()
    {
        var id = SelectedId(_grid);
        if (id is null) { PublishMessage("Silmek için bir kayıt seçiniz."); return; }
        if (!ConfirmDelete("Seçili kaydı silmek istiyor musunuz?")) return;
        // Deletion goes through SoftDeleteAsync, using the table that matches the page's kind.
        var tableName = _kind == DefinitionKind.DeductionTypes ? "ATA_T_KESINTITIP_KESTAKIP" : "ATA_T_ICRADAIRESI_KESTAKIP";
        await DataService.SoftDeleteAsync(tableName, id.Value); await LoadAsync(); PublishMessage("Kayıt silindi.");
    }
}
