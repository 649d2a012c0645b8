using System.IO;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Domain.Provisioning;

namespace EvvaTix.Erp.Jalraria.Desktop.Services;

/// <summary>
/// Reads the encrypted provisioning file that the installation package writes
/// (<see cref="AppPaths.ProvisioningFile"/> unless another path is given); the program never
/// writes it. Values the file leaves empty come from <see cref="PlatformSettings"/>.
/// </summary>
public static class ProvisioningSettingsService
{
    public static bool Exists(string? path = null) => File.Exists(path ?? AppPaths.ProvisioningFile);

    /// <summary>Copies the provisioned general and e-mail options into the settings; throws when the file cannot be read.</summary>
    public static void ApplyToSettings(ApplicationSettings settings, string? path = null)
    {
        var provisioning = EncryptedSettingsFile.Read<ProvisioningSettings>(path ?? AppPaths.ProvisioningFile);
        var platform = new PlatformSettings();

        var general = provisioning.General ?? new GeneralOptions();
        general.ActivationRequestRecipient = Or(general.ActivationRequestRecipient, platform.General.ActivationRequestRecipient);
        general.SupportRequestRecipient = Or(general.SupportRequestRecipient, platform.General.SupportRequestRecipient);
        settings.General = general;

        var email = provisioning.Email ?? platform.Email;
        email.Provider = Or(email.Provider, platform.Email.Provider);
        email.SmtpHost = Or(email.SmtpHost, platform.Email.SmtpHost);
        email.From = Or(email.From, platform.Email.From);
        if (email.SmtpPort <= 0) email.SmtpPort = platform.Email.SmtpPort;
        if (email.To is not { Length: > 0 }) email.To = platform.Email.To;
        settings.Email = email;
    }

    private static string Or(string? value, string fallback) => string.IsNullOrWhiteSpace(value) ? fallback : value;
}
