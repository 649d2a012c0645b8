/*
 * User list page backed by a searchable grid, with add, edit and delete actions. Add and edit open
 * UserEditDialog, turn its fields into parameters with the row id (null for a new user), save
 * them, then reload the grid. Delete asks for confirmation and removes the selected row. Each
 * action ends by reloading the grid and publishing a status message.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

public sealed class UsersPage : ModulePageBase
{
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _grid = WhiteGrid();
    private readonly TextBox _searchBox = SearchBox();
    public UsersPage(KestakipDataService ds, Action<string> pub) : base(ds, pub)
    {
        var add = ActionButton("+", "Ekle"); var edit = ActionButton("✎", "Düzenle"); var del = ActionButton("×", "Sil");
        add.Click += async (_, _) => await EditAsync(null);
        edit.Click += async (_, _) => await EditAsync(SelectedId(_grid));
        del.Click += async (_, _) => await DeleteAsync();
        var root = Root(); root.Children.Add(GridHeader(_searchBox, new UIElement[] { add, edit, del }, new UIElement[] { ColumnButton(_grid), PrintButton(_grid, "Kullanicilar"), ExportButton(_grid, "Kullanicilar"), RefreshButton(LoadAsync) }));
        Grid.SetRow(_grid, 1); root.Children.Add(_grid); Content = root;
        Loaded += async (_, _) => await LoadAsync();
    }
    private async Task LoadAsync() { BindGrid(_grid, await DataService.GetUsersAsync(), _searchBox); PublishMessage("Kullanıcılar yüklendi."); }
    private async Task EditAsync(int? id)
    {
        // The dialog gets the currently selected row, if there is one; only the id passed to
        // ToParameters separates an update from a new user.
        var dlg = new UserEditDialog(_grid.SelectedItem as System.Data.DataRowView) { Owner = Window.GetWindow(this) };
        if (dlg.ShowDialog() != true) return;
        await DataService.SaveUserAsync(dlg.ToParameters(id)); await LoadAsync(); PublishMessage("Kullanıcı kaydedildi.");
    }
    private async Task DeleteAsync()
    {
        // Without a selection the action stops with a message and nothing is sent to the database.
        var id = SelectedId(_grid); if (id is null) { PublishMessage("Silmek için kullanıcı seçiniz."); return; }
        if (!ConfirmDelete("Seçili kullanıcıyı silmek istiyor musunuz?")) return;
        // A hard delete of the row, not a soft delete or a deactivation; the id is passed as a
        // parameter, not concatenated.
        await DataService.ExecuteAsync("delete from dbo.USERTABLE where ID = @id", new Dictionary<string, object?> { ["@id"] = id.Value }); await LoadAsync(); PublishMessage("Kullanıcı silindi.");
    }
}
