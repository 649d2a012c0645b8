/*
 * Modal, borderless window for creating or editing one user. Its fields are prefilled from the
 * given row when there is one. Save closes it with a true result only when the user name is not
 * blank, and Cancel closes it with false. The caller then reads the entered values through
 * ToParameters, where an empty password box becomes a null password and each unchecked box becomes
 * false. The layout is built with shared helpers from BankAccountDialog, SingleTextEditDialog and
 * ModulePageBase.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Modules;

namespace EvvaTix.Erp.Jalraria.Desktop.Dialogs;

/// <summary>
/// Edits one USERTABLE row: name, password and the permission columns GetUsersAsync returns. Pass
/// null for a new user or a row to prefill; a blank password keeps the stored one.
/// </summary>
public sealed class UserEditDialog : Window
{
    private readonly TextBox _userName = new();
    private readonly PasswordBox _password = new();
    private readonly CheckBox _filePermission = new() { Content = "Dosya İşlemleri" };
    private readonly CheckBox _calculationPermission = new() { Content = "Hesaplama İşlemleri" };
    private readonly CheckBox _definitionPermission = new() { Content = "Tanımlama İşlemleri" };
    private readonly CheckBox _permission4 = new() { Content = "Yetki 4" };
    private readonly CheckBox _permission5 = new() { Content = "Yetki 5" };
    /// <summary>
    /// Checked by default, so a new user starts active; a prefilled row overwrites this through
    /// IsSet.
    /// </summary>
    private readonly CheckBox _active = new() { Content = "Aktif", IsChecked = true };

    public UserEditDialog(DataRowView? row)
    {
        Title = "Kullanıcı";
        Width = 560;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = Brushes.White;
        // The password box is never prefilled, so an edit starts with it empty.
        if (row is not null)
        {
            // Unlike the permission columns, UsersName is read without a column check, so the row
            // must carry that column; a DBNull value shows as an empty name.
            _userName.Text = row["UsersName"].ToString();
            _filePermission.IsChecked = IsSet(row, "YetkiDosyIslemleri");
            _calculationPermission.IsChecked = IsSet(row, "YetkiHesaplamaIslemleri");
            _definitionPermission.IsChecked = IsSet(row, "YetkiTanimlamaIslemleri");
            _permission4.IsChecked = IsSet(row, "Yetki4");
            _permission5.IsChecked = IsSet(row, "Yetki5");
            _active.IsChecked = IsSet(row, "Aktif");
        }

        var save = ModulePageBase.ActionButton("✓", "Kaydet");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // A blank user name leaves the dialog open.
        save.Click += (_, _) => { if (!string.IsNullOrWhiteSpace(_userName.Text)) DialogResult = true; };
        // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then returns
        // that value.
        cancel.Click += (_, _) => DialogResult = false;

        var grid = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(grid, 0, "Kullanıcı Adı", _userName);
        BankAccountDialog.AddRow(grid, 1, "Şifre", _password);
        var permissions = new StackPanel();
        foreach (var box in new[] { _filePermission, _calculationPermission, _definitionPermission, _permission4, _permission5, _active })
        {
            // An 8-unit bottom margin spaces the stacked permission boxes apart.
            box.Margin = new Thickness(0, 0, 0, 8);
            permissions.Children.Add(box);
        }
        // The form grid gets a third auto-height row here for the permission list. The list sits
        // in column 1 beside its label.
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        var label = SingleTextEditDialog.Label("Yetkiler");
        Grid.SetRow(label, 2);
        Grid.SetRow(permissions, 2);
        Grid.SetColumn(permissions, 1);
        grid.Children.Add(label);
        grid.Children.Add(permissions);

        var body = new StackPanel { Margin = new Thickness(24) };
        body.Children.Add(grid);
        body.Children.Add(new TextBlock { Text = "Şifre boş bırakılırsa mevcut şifre korunur.", FontSize = 11, Foreground = Brushes.Gray, Margin = new Thickness(0, 0, 0, 12) });
        body.Children.Add(ModulePageBase.Toolbar(save, cancel));
        Content = SingleTextEditDialog.DialogShell("Kullanıcı", body);
    }

    /// <summary>
    /// Gives false for a missing column, DBNull or any value that is not a bool; an int 1 in Aktif,
    /// for example, reads as unchecked.
    /// </summary>
    private static bool IsSet(DataRowView row, string column)
        => row.Row.Table.Columns.Contains(column) && row[column] is bool value && value;

    /// <summary>The parameters SaveUserAsync reads; a null id saves a new user.</summary>
    public Dictionary<string, object?> ToParameters(int? id) => new()
    {
        ["@id"] = id,
        ["@userName"] = _userName.Text.Trim(),
        ["@password"] = string.IsNullOrEmpty(_password.Password) ? null : _password.Password,
        ["@filePermission"] = _filePermission.IsChecked == true,
        ["@calculationPermission"] = _calculationPermission.IsChecked == true,
        ["@definitionPermission"] = _definitionPermission.IsChecked == true,
        ["@permission4"] = _permission4.IsChecked == true,
        ["@permission5"] = _permission5.IsChecked == true,
        ["@active"] = _active.IsChecked == true,
    };
}
