/*
 * Shows a user name and password prompt and checks the pair against USERTABLE in the Kestakip
 * database, with connection values read from the encrypted settings file on each attempt. The
 * count query matches the trimmed user name and the password as typed. A count above zero closes
 * the dialog with true, and any other outcome keeps it open with a message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Modules;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Infrastructure.Persistence;
using Microsoft.Data.SqlClient;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// Checks the user name and password against USERTABLE, in the Kestakip database the data service
/// uses; only active users get in. DialogResult is true on success.
/// </summary>
public sealed class LoginWindow : Window
{
    private readonly TextBox _userName = new();
    private readonly PasswordBox _password = new();
    private readonly TextBlock _error = new() { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

    public LoginWindow()
    {
        Title = "Kesinti Takip — Giriş";
        Width = 460;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = Brushes.White;

        var login = ModulePageBase.ActionButton("→", "Giriş");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // IsDefault lets Enter press Giriş; IsCancel on the next button lets Escape press Vazgeç.
        login.IsDefault = true;
        cancel.IsCancel = true;
        login.Click += async (_, _) =>
        {
            // Disabled during the query so repeated clicks cannot run overlapping logins.
            login.IsEnabled = false;
            try { await LoginAsync(); }
            finally { login.IsEnabled = true; }
        };
        cancel.Click += (_, _) => DialogResult = false;

        var grid = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(grid, 0, "Kullanıcı Adı", _userName);
        BankAccountDialog.AddRow(grid, 1, "Şifre", _password);
        var body = new StackPanel { Margin = new Thickness(24) };
        body.Children.Add(grid);
        body.Children.Add(_error);
        body.Children.Add(ModulePageBase.Toolbar(login, cancel));
        Content = SingleTextEditDialog.DialogShell("Kullanıcı Girişi", body);
        // Focus is set after load, when the box can take it, so typing starts in the user name.
        Loaded += (_, _) => _userName.Focus();
    }

    private async Task LoginAsync()
    {
        // The password is checked only for emptiness, so a password of spaces passes and is sent
        // untrimmed.
        if (string.IsNullOrWhiteSpace(_userName.Text) || string.IsNullOrEmpty(_password.Password))
        {
            _error.Text = "Kullanıcı adı ve şifre giriniz.";
            return;
        }
        try
        {
            var s = new ApplicationSettingsStore().Read();
            await using var connection = new SqlConnection(KestakipDatabaseProvisioner.BuildConnectionString(
                s.ServerName, s.KestakipPort, s.KestakipDatabaseName, s.SqlUserName, s.SqlPassword,
                s.UseIntegratedSecurity, s.TrustServerCertificate, s.Encrypt, s.KestakipProvider));
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            // isnull(Aktif, 1) treats a user with no Aktif value as active; only an explicit value
            // other than 1 shuts a user out.
            command.CommandText = "select count(*) from dbo.USERTABLE where UsersName = @userName and UserPassword = @password and isnull(Aktif, 1) = 1";
            command.Parameters.AddWithValue("@userName", _userName.Text.Trim());
            command.Parameters.AddWithValue("@password", _password.Password);
            if (Convert.ToInt32(await command.ExecuteScalarAsync()) > 0)
            {
                DialogResult = true;
                return;
            }
            _error.Text = "Kullanıcı adı veya şifre hatalı ya da kullanıcı aktif değil.";
            // The user name stays and only the password is cleared for the next try.
            _password.Clear();
        }
        catch (Exception ex)
        {
            // Connection or query failures only show their message; DialogResult is not set, so
            // the window stays open.
            _error.Text = "Giriş yapılamadı: " + ex.Message;
        }
    }
}
