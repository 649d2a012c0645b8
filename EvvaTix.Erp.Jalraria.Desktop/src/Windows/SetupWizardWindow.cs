/*
 * Collects the Kestakip database and ERP connection values in a two-step dialog and writes them
 * into the settings object read when the window opened. The constructor fills every editor from
 * that object and nests the SQL and web-service ERP forms under the ERP type picker. It also wires
 * UpdateFields so the credential boxes and field sets follow the checkboxes and the chosen type.
 * İleri passes only when DatabaseStepIsValid does. Save checks both steps, copies the editors back
 * and writes the whole object, so settings the dialog does not show keep the values read at open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Modules;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// Two steps: the Kestakip database (provider, server, port, database, credentials), then the ERP
/// (type, and the SQL or web-service fields that type needs). Kaydet writes them to the encrypted
/// settings file, keeping every other setting, and closes with DialogResult true.
/// </summary>
public sealed class SetupWizardWindow : Window
{
    private readonly ApplicationSettingsStore _store = new();
    /// <summary>
    /// Read once in the constructor and written back whole by Save.
    /// </summary>
    private readonly ApplicationSettings _settings;

    /// <summary>
    /// Holds KestakipDbProvider values; only MSSQL is added.
    /// </summary>
    private readonly ComboBox _provider = new();
    private readonly TextBox _server = new(), _port = new(), _database = new(), _user = new();
    private readonly PasswordBox _password = new();
    private readonly CheckBox _integrated = new() { Content = "Windows kimlik doğrulaması" };
    private readonly CheckBox _trust = new() { Content = "Sunucu sertifikasına güven" };
    private readonly CheckBox _encrypt = new() { Content = "Şifreli bağlantı" };

    private readonly ComboBox _erpType = new();
    private readonly TextBox _erpServer = new(), _erpPort = new(), _erpDatabase = new(), _erpUser = new();
    private readonly PasswordBox _erpPassword = new();
    private readonly CheckBox _erpIntegrated = new() { Content = "Windows kimlik doğrulaması" };
    private readonly CheckBox _erpTrust = new() { Content = "Sunucu sertifikasına güven" };
    private readonly CheckBox _erpEncrypt = new() { Content = "Şifreli bağlantı" };
    private readonly TextBox _baseUrl = new(), _companyCode = new(), _wsUser = new(), _apiKey = new(), _apiSecret = new(), _tokenUrl = new();
    private readonly PasswordBox _wsPassword = new();

    /// <summary>
    /// _sqlFields and _wsFields both sit inside _erpStep, and UpdateFields keeps one of them
    /// visible.
    /// </summary>
    private readonly Grid _databaseStep, _erpStep, _sqlFields, _wsFields;
    private readonly TextBlock _error = new() { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

    public SetupWizardWindow()
    {
        Title = "Kurulum Sihirbazı";
        Width = 640;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = Brushes.White;
        // A missing settings file gives defaults here, so the editors start from
        // ApplicationSettings' initial values.
        _settings = _store.Read();
        var s = _settings;

        // The program's data layer opens SQL Server only.
        _provider.Items.Add(KestakipDbProvider.MSSQL);
        _provider.SelectedItem = KestakipDbProvider.MSSQL;
        _server.Text = s.ServerName; _port.Text = s.KestakipPort; _database.Text = s.KestakipDatabaseName;
        _user.Text = s.SqlUserName; _password.Password = s.SqlPassword;
        _integrated.IsChecked = s.UseIntegratedSecurity; _trust.IsChecked = s.TrustServerCertificate; _encrypt.IsChecked = s.Encrypt;

        // The combo holds display strings rather than enum values; SelectedErpType parses the
        // chosen text back, so ToDisplayString and ParseDisplayString must round-trip for each
        // ErpType.
        foreach (var type in Enum.GetValues<ErpType>()) _erpType.Items.Add(type.ToDisplayString());
        // Selecting by an equal string matches the item added above, since strings compare by
        // value.
        _erpType.SelectedItem = s.ErpType.ToDisplayString();
        _erpServer.Text = s.SqlErp.ServerName; _erpPort.Text = s.SqlErp.Port; _erpDatabase.Text = s.SqlErp.DatabaseName;
        _erpUser.Text = s.SqlErp.UserName; _erpPassword.Password = s.SqlErp.Password;
        _erpIntegrated.IsChecked = s.SqlErp.UseIntegratedSecurity; _erpTrust.IsChecked = s.SqlErp.TrustServerCertificate; _erpEncrypt.IsChecked = s.SqlErp.Encrypt;
        _baseUrl.Text = s.WebServiceErp.BaseUrl; _companyCode.Text = s.WebServiceErp.CompanyCode; _wsUser.Text = s.WebServiceErp.UserName;
        _wsPassword.Password = s.WebServiceErp.Password; _apiKey.Text = s.WebServiceErp.ApiKey; _apiSecret.Text = s.WebServiceErp.ApiSecret; _tokenUrl.Text = s.WebServiceErp.TokenUrl;

        // Checkbox rows get an empty label because each box carries its own text.
        _databaseStep = Form(("Sağlayıcı", _provider), ("Sunucu", _server), ("Port", _port), ("Veritabanı", _database),
            ("", _integrated), ("Kullanıcı", _user), ("Şifre", _password), ("", _trust), ("", _encrypt));
        _sqlFields = Form(("Sunucu", _erpServer), ("Port", _erpPort), ("Veritabanı", _erpDatabase), ("", _erpIntegrated),
            ("Kullanıcı", _erpUser), ("Şifre", _erpPassword), ("", _erpTrust), ("", _erpEncrypt));
        _wsFields = Form(("Base URL", _baseUrl), ("Firma Kodu", _companyCode), ("Kullanıcı", _wsUser), ("Şifre", _wsPassword),
            ("API Key", _apiKey), ("API Secret", _apiSecret), ("Token URL", _tokenUrl));
        _erpStep = Form(("ERP Sistemi", _erpType));
        // Both field sets go in one panel; the collapsed one takes no space, so the visible set
        // sits directly under the picker.
        var fields = new StackPanel { Children = { _sqlFields, _wsFields } };
        Grid.SetRow(fields, 1); Grid.SetColumnSpan(fields, 3);
        // Adds an auto-height second row to the picker's grid for the panel placed in row 1 across
        // three columns.
        _erpStep.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        _erpStep.Children.Add(fields);

        // Integrated security needs no user name or password; the ERP type decides which fields apply.
        _integrated.Checked += (_, _) => UpdateFields(); _integrated.Unchecked += (_, _) => UpdateFields();
        _erpIntegrated.Checked += (_, _) => UpdateFields(); _erpIntegrated.Unchecked += (_, _) => UpdateFields();
        // Changing the ERP type swaps between the SQL and web-service field sets.
        _erpType.SelectionChanged += (_, _) => UpdateFields();

        var back = ModulePageBase.ActionButton("←", "Geri");
        var next = ModulePageBase.ActionButton("→", "İleri");
        var save = ModulePageBase.ActionButton("✓", "Kaydet");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // Going back skips validation and clears the error text.
        back.Click += (_, _) => { _error.Text = ""; ShowStep(false, back, next, save); };
        // The ERP step opens only after the database step validates.
        next.Click += (_, _) => { if (DatabaseStepIsValid()) ShowStep(true, back, next, save); };
        save.Click += (_, _) => Save();
        cancel.Click += (_, _) => DialogResult = false;

        var body = new StackPanel { Margin = new Thickness(24) };
        body.Children.Add(_databaseStep);
        body.Children.Add(_erpStep);
        body.Children.Add(_error);
        body.Children.Add(ModulePageBase.Toolbar(back, next, save, cancel));
        Content = SingleTextEditDialog.DialogShell("Kurulum Sihirbazı", body);
        ShowStep(false, back, next, save);
        // Applies the enable and visibility rules to the loaded values, since the handlers were
        // wired after those values were set and have not fired yet.
        UpdateFields();
    }

    /// <summary>
    /// With nothing selected the empty string is parsed, and what that yields is up to
    /// ParseDisplayString.
    /// </summary>
    private ErpType SelectedErpType => ErpTypeExtensions.ParseDisplayString(_erpType.SelectedItem as string ?? string.Empty);

    private void ShowStep(bool erp, UIElement back, UIElement next, UIElement save)
    {
        _databaseStep.Visibility = erp ? Visibility.Collapsed : Visibility.Visible;
        _erpStep.Visibility = erp ? Visibility.Visible : Visibility.Collapsed;
        back.IsEnabled = erp;
        next.Visibility = erp ? Visibility.Collapsed : Visibility.Visible;
        save.Visibility = erp ? Visibility.Visible : Visibility.Collapsed;
    }

    private void UpdateFields()
    {
        // The chained assignment gives both boxes the same value; an indeterminate (null) check
        // state counts as unchecked, so the fields stay enabled.
        _user.IsEnabled = _password.IsEnabled = _integrated.IsChecked != true;
        _erpUser.IsEnabled = _erpPassword.IsEnabled = _erpIntegrated.IsChecked != true;
        // Web-service ERP types show only the web-service fields; other types show the SQL fields.
        var webService = SelectedErpType.IsWebService();
        _sqlFields.Visibility = webService ? Visibility.Collapsed : Visibility.Visible;
        _wsFields.Visibility = webService ? Visibility.Visible : Visibility.Collapsed;
    }

    private bool DatabaseStepIsValid()
    {
        // The first failing rule sets the message: server and database are required, then a
        // non-blank port must parse as uint after trimming, so "1433" passes while "14a" or "-1"
        // gives "Port sayı olmalıdır.".
        _error.Text = string.IsNullOrWhiteSpace(_server.Text) || string.IsNullOrWhiteSpace(_database.Text)
            ? "Kesinti Takip veritabanı için sunucu ve veritabanı adı zorunludur."
            : !string.IsNullOrWhiteSpace(_port.Text) && !uint.TryParse(_port.Text.Trim(), out _) ? "Port sayı olmalıdır." : "";
        // The error text doubles as the result: empty means valid.
        return _error.Text.Length == 0;
    }

    private void Save()
    {
        // Checked again so Save never writes a database step that fails validation.
        if (!DatabaseStepIsValid()) return;
        var webService = SelectedErpType.IsWebService();
        // A web-service ERP needs only Base URL; a SQL ERP needs server and database, and a
        // numeric port if one is given.
        _error.Text = webService
            ? (string.IsNullOrWhiteSpace(_baseUrl.Text) ? "Web servis ERP için Base URL zorunludur." : "")
            : string.IsNullOrWhiteSpace(_erpServer.Text) || string.IsNullOrWhiteSpace(_erpDatabase.Text) ? "ERP için sunucu ve veritabanı adı zorunludur."
            : !string.IsNullOrWhiteSpace(_erpPort.Text) && !uint.TryParse(_erpPort.Text.Trim(), out _) ? "ERP portu sayı olmalıdır." : "";
        if (_error.Text.Length > 0) return;

        var s = _settings;
        // SelectedItem is the KestakipDbProvider value set in the constructor, the combo's only
        // item.
        s.KestakipProvider = (KestakipDbProvider)_provider.SelectedItem;
        s.ServerName = _server.Text.Trim(); s.KestakipPort = _port.Text.Trim(); s.KestakipDatabaseName = _database.Text.Trim();
        // Passwords are stored as typed; the other text fields are trimmed.
        s.UseIntegratedSecurity = _integrated.IsChecked == true; s.SqlUserName = _user.Text.Trim(); s.SqlPassword = _password.Password;
        s.TrustServerCertificate = _trust.IsChecked == true; s.Encrypt = _encrypt.IsChecked == true;
        // Another ERP type reads other sources: its default names replace the old ones.
        if (s.ErpType != SelectedErpType || string.IsNullOrWhiteSpace(s.PayrollEarningsViewName))
            (s.PayrollEarningsViewName, s.PayrollInfoViewName, s.PayrollMonthlyTableName, s.PayrollDefinitionTableName) = SelectedErpType.GetDefaultSourceNames();
        // Assigned only after the comparison above, which needs the previous ERP type to detect a
        // change.
        s.ErpType = SelectedErpType;
        // Both the SQL and the web-service fields are saved whatever the type, so switching types
        // back later finds the earlier values.
        s.SqlErp.ServerName = _erpServer.Text.Trim(); s.SqlErp.Port = _erpPort.Text.Trim(); s.SqlErp.DatabaseName = _erpDatabase.Text.Trim();
        s.SqlErp.UseIntegratedSecurity = _erpIntegrated.IsChecked == true; s.SqlErp.UserName = _erpUser.Text.Trim(); s.SqlErp.Password = _erpPassword.Password;
        s.SqlErp.TrustServerCertificate = _erpTrust.IsChecked == true; s.SqlErp.Encrypt = _erpEncrypt.IsChecked == true;
        s.WebServiceErp.BaseUrl = _baseUrl.Text.Trim(); s.WebServiceErp.CompanyCode = _companyCode.Text.Trim(); s.WebServiceErp.UserName = _wsUser.Text.Trim();
        s.WebServiceErp.Password = _wsPassword.Password; s.WebServiceErp.ApiKey = _apiKey.Text.Trim(); s.WebServiceErp.ApiSecret = _apiSecret.Text.Trim();
        s.WebServiceErp.TokenUrl = _tokenUrl.Text.Trim();
        try
        {
            // On a write failure the dialog stays open with the message and DialogResult unset.
            _store.Write(s);
            DialogResult = true;
        }
        catch (Exception ex)
        {
            _error.Text = "Ayarlar kaydedilemedi: " + ex.Message;
        }
    }

    /// <summary>A label/editor form in the dialogs' layout, one row per pair.</summary>
    internal static Grid Form(params (string Label, Control Editor)[] rows)
    {
        // Row i holds pair i, so three pairs fill rows 0 to 2.
        var grid = BankAccountDialog.FormGrid();
        for (var i = 0; i < rows.Length; i++) BankAccountDialog.AddRow(grid, i, rows[i].Label, rows[i].Editor);
        return grid;
    }
}
