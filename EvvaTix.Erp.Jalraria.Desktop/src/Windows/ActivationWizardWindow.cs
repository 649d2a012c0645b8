/*
 * Runs a two-step licence activation dialog. The constructor loads any earlier request details
 * from the settings file, builds both forms and opens on the details step. İleri moves on only
 * after SaveDetails has written those details back, and Aktive Et sends the tenant code,
 * activation code and server address to LocalClientLicenseService. ShowStep swaps which form and
 * which buttons are visible, and both steps report through the single _message line.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Application.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Modules;
using EvvaTix.Erp.Jalraria.Desktop.Security;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// Two steps: the activation request details (company, contact, and this machine's name and hash
/// to send with the request), kept in the settings; then the tenant code, activation code and
/// activation server address the request was answered with. DialogResult is true only when the
/// activation leaves a licence that validates.
/// </summary>
public sealed class ActivationWizardWindow : Window
{
    /// <summary>
    /// Reads and writes go straight to the settings file each time, so the window holds no copy of
    /// the settings between them.
    /// </summary>
    private readonly ApplicationSettingsStore _store = new();
    private readonly LocalClientLicenseService _licenseService = new();
    private readonly TextBox _companyTitle = new(), _companyName = new(), _authorizedPerson = new(), _phone = new(), _email = new();
    private readonly TextBox _machineName = new() { IsReadOnly = true, Text = Environment.MachineName };
    /// <summary>
    /// Computed once when the window is created; the box is read-only, so the text can be selected
    /// but not edited.
    /// </summary>
    private readonly TextBox _machineHash = new() { IsReadOnly = true, Text = LocalClientLicenseService.ComputeMachineHash() };
    private readonly TextBox _tenantCode = new(), _activationCode = new(), _serverUrl = new();
    /// <summary>
    /// Both forms stay in the panel for the window's life; ShowStep shows one and collapses the
    /// other.
    /// </summary>
    private readonly Grid _detailsStep, _activationStep;
    private readonly TextBlock _message = new() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

    public ActivationWizardWindow()
    {
        Title = "Lisans Aktivasyonu";
        Width = 680;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = Brushes.White;

        // Prefills the request details from the last save, so reopening the wizard shows what was
        // entered before.
        var s = _store.Read();
        _companyTitle.Text = s.ActivationCompanyTitle; _companyName.Text = s.ActivationCompanyName;
        _authorizedPerson.Text = s.ActivationAuthorizedPerson; _phone.Text = s.ActivationPhone; _email.Text = s.ActivationEmail;

        _detailsStep = SetupWizardWindow.Form(("Firma Ünvanı", _companyTitle), ("Firma Adı", _companyName), ("Yetkili", _authorizedPerson),
            ("Telefon", _phone), ("E-Posta", _email), ("Bilgisayar Adı", _machineName), ("Makine Kodu", _machineHash));
        _activationStep = SetupWizardWindow.Form(("Firma Kodu", _tenantCode), ("Aktivasyon Kodu", _activationCode), ("Aktivasyon Sunucusu", _serverUrl));

        var back = ModulePageBase.ActionButton("←", "Geri");
        var next = ModulePageBase.ActionButton("→", "İleri");
        var activate = ModulePageBase.ActionButton("✓", "Aktive Et");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // Going back neither saves nor clears the activation fields.
        back.Click += (_, _) => ShowStep(false, back, next, activate);
        // The step changes only when SaveDetails reports that validation and the write both
        // succeeded.
        next.Click += (_, _) => { if (SaveDetails()) ShowStep(true, back, next, activate); };
        activate.Click += async (_, _) =>
        {
            // Disabled while the request runs so a second click cannot start another activation;
            // the finally block re-enables it whether ActivateAsync returns or throws.
            activate.IsEnabled = false;
            try { await ActivateAsync(); }
            finally { activate.IsEnabled = true; }
        };
        cancel.Click += (_, _) => DialogResult = false;

        var body = new StackPanel { Margin = new Thickness(24) };
        body.Children.Add(new TextBlock
        {
            Text = "Bu bilgisayar için geçerli bir lisans bulunamadı. Aktivasyon kodu almak için aşağıdaki bilgileri ve makine kodunu iletiniz.",
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 16),
        });
        body.Children.Add(_detailsStep);
        body.Children.Add(_activationStep);
        body.Children.Add(_message);
        body.Children.Add(ModulePageBase.Toolbar(back, next, activate, cancel));
        Content = SingleTextEditDialog.DialogShell("Lisans Aktivasyonu", body);
        // Starts on the details step with Geri disabled and Aktive Et hidden.
        ShowStep(false, back, next, activate);
    }

    private void ShowStep(bool activation, UIElement back, UIElement next, UIElement activate)
    {
        // Clears any message from the other step so an old error does not stay on screen after
        // switching.
        _message.Text = string.Empty;
        _detailsStep.Visibility = activation ? Visibility.Collapsed : Visibility.Visible;
        _activationStep.Visibility = activation ? Visibility.Visible : Visibility.Collapsed;
        back.IsEnabled = activation;
        next.Visibility = activation ? Visibility.Collapsed : Visibility.Visible;
        activate.Visibility = activation ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>The request details are kept in the settings, where the About page shows them.</summary>
    private bool SaveDetails()
    {
        // Only company name and authorized person are required; title, phone and e-mail may be
        // blank.
        if (string.IsNullOrWhiteSpace(_companyName.Text) || string.IsNullOrWhiteSpace(_authorizedPerson.Text))
        {
            ShowMessage("Firma adı ve yetkili zorunludur.", false);
            return false;
        }
        try
        {
            // Read again just before writing, so settings saved elsewhere since the window opened
            // are kept and only the five request fields change.
            var s = _store.Read();
            s.ActivationCompanyTitle = _companyTitle.Text.Trim(); s.ActivationCompanyName = _companyName.Text.Trim();
            s.ActivationAuthorizedPerson = _authorizedPerson.Text.Trim(); s.ActivationPhone = _phone.Text.Trim(); s.ActivationEmail = _email.Text.Trim();
            _store.Write(s);
            return true;
        }
        catch (Exception ex)
        {
            ShowMessage("Bilgiler kaydedilemedi: " + ex.Message, false);
            return false;
        }
    }

    private async Task ActivateAsync()
    {
        // All three fields must be non-blank, and each is trimmed before it is sent.
        if (string.IsNullOrWhiteSpace(_tenantCode.Text) || string.IsNullOrWhiteSpace(_activationCode.Text) || string.IsNullOrWhiteSpace(_serverUrl.Text))
        {
            ShowMessage("Firma kodu, aktivasyon kodu ve aktivasyon sunucusu zorunludur.", false);
            return;
        }
        ShowMessage("⏳ Aktivasyon sunucusuna bağlanılıyor...", true);
        var result = await _licenseService.ActivateAsync(new ClientLicenseActivationRequest(
            _tenantCode.Text.Trim(), _activationCode.Text.Trim(), _serverUrl.Text.Trim()));
        // Success is what the stored licence file now says, not only the activation's answer.
        if (result.AllowsUse && _licenseService.Validate().AllowsUse)
        {
            MessageBox.Show("Lisans aktivasyonu tamamlandı.", "Lisans Aktivasyonu", MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
            return;
        }
        // Any case that does not pass both checks above lands here and shows the activation's own
        // message in red.
        ShowMessage(result.Message, false);
    }

    private void ShowMessage(string text, bool info)
    {
        _message.Text = text;
        // Informational text is blue and errors are red; the text stays until the next message or
        // step change.
        _message.Foreground = info ? Brushes.SteelBlue : Brushes.Firebrick;
    }
}
