/*
 * Covers the encrypted settings store, provisioning, and support mail, each using files in a
 * temporary directory that Dispose removes. The first test writes settings and reads them back
 * through ApplicationSettingsStore. The second writes a provisioning file with
 * EncryptedSettingsFile and applies it to fresh ApplicationSettings. The third builds a support
 * error report from settings and an exception.
 */
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Desktop.Services;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using EvvaTix.Erp.Jalraria.Domain.Provisioning;

namespace EvvaTix.Erp.Jalraria.Tests.Desktop;

public sealed class SettingsTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void SettingsRoundTripThroughTheEncryptedFile()
    {
        var path = Path.Combine(_dir, "settings.enc");
        var store = new ApplicationSettingsStore(path);
        // Reading a path where no file exists yet gives settings that are not configured.
        var settings = store.Read();
        Assert.False(settings.IsConfigured);

        settings.ServerName = "db1";
        settings.KestakipPort = "1444";
        settings.KestakipDatabaseName = "KESTAKIP";
        settings.SqlPassword = "gizli-parola";
        // Only ErpType is set here. ErpConnectionMode is never assigned, yet it reads back as
        // WebService.
        settings.ErpType = ErpType.Dia;
        settings.WebServiceErp.BaseUrl = "https://erp.local";
        store.Write(settings);

        // The password must not appear as plain text anywhere in the written file.
        Assert.DoesNotContain("gizli-parola", File.ReadAllText(path));
        var read = store.Read();
        Assert.True(read.IsConfigured);
        Assert.Equal(("db1", "1444", "gizli-parola", "https://erp.local"),
            (read.ServerName, read.KestakipPort, read.SqlPassword, read.WebServiceErp.BaseUrl));
        Assert.Equal(ErpConnectionMode.WebService, read.ErpConnectionMode);
    }

    [Fact]
    public void ProvisioningIsAppliedAndPlatformSettingsFillItsBlanks()
    {
        var path = Path.Combine(_dir, "kestakip-provisioning.enc");
        Assert.False(ProvisioningSettingsService.Exists(path));
        // The provisioning file sets only the activation recipient plus the SMTP enabled flag,
        // host and sender.
        EncryptedSettingsFile.Write(path, new ProvisioningSettings
        {
            General = new GeneralOptions { ActivationRequestRecipient = "kayit@firma.example" },
            Email = new EmailOptions { Enabled = true, SmtpHost = "smtp.firma.example", From = "kestakip@firma.example" },
        });

        var settings = new ApplicationSettings();
        // Fresh settings cannot send support mail, but after provisioning they can.
        Assert.False(SupportEmailService.CanSend(settings));
        ProvisioningSettingsService.ApplyToSettings(settings, path);

        Assert.True(ProvisioningSettingsService.Exists(path));
        // SmtpPort was not provisioned yet reads 587. The support recipient, also absent from the
        // file, is filled in as well.
        Assert.Equal(("smtp.firma.example", 587), (settings.Email.SmtpHost, settings.Email.SmtpPort));
        Assert.Equal("kayit@firma.example", settings.General.ActivationRequestRecipient);
        Assert.Equal("destek@onboarding.example", settings.General.SupportRequestRecipient);
        Assert.True(SupportEmailService.CanSend(settings));

        // Once the file is overwritten with plain text that cannot be decrypted, ApplyToSettings
        // throws.
        File.WriteAllText(path, "bozuk");
        Assert.ThrowsAny<Exception>(() => ProvisioningSettingsService.ApplyToSettings(settings, path));
    }

    [Fact]
    public void ErrorReportGoesToSupportWithTheException()
    {
        var settings = new ApplicationSettings { ActivationCompanyName = "Firma A" };
        settings.General.SupportRequestRecipient = "destek@firma.example";

        // The report is addressed to the configured support recipient. Its body carries the
        // exception message with a "Hata:" prefix, the exception's full type name and the
        // activation company name.
        var message = SupportEmailService.CreateErrorReport(settings, new InvalidOperationException("bağlantı koptu"));

        Assert.Equal("destek@firma.example", message.To);
        Assert.Contains("Hata: bağlantı koptu", message.Body);
        Assert.Contains("System.InvalidOperationException", message.Body);
        Assert.Contains("Firma A", message.Body);
    }
}
