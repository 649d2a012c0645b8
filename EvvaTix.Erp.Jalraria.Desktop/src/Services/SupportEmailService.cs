/*
 * Builds and sends error reports by e-mail to the support recipient, using the SMTP values held in
 * the settings' Email options. CanSend is the check a caller makes first. SendErrorReportAsync
 * then formats the message with CreateErrorReport and hands it to an SMTP service built fresh from
 * the same settings, so nothing is kept between calls.
 */
using EvvaTix.Erp.Jalraria.Application.Email;
using EvvaTix.Erp.Jalraria.Desktop.Security;

namespace EvvaTix.Erp.Jalraria.Desktop.Services;

/// <summary>
/// Sends error reports to the support recipient over the SMTP server that the provisioning file
/// (or PlatformSettings) supplies.
/// </summary>
public static class SupportEmailService
{
    /// <summary>
    /// The checks short-circuit left to right, so the SMTP service is built only when e-mail is
    /// enabled and a support recipient is set.
    /// </summary>
    public static bool CanSend(ApplicationSettings settings)
        => settings.Email.Enabled
           && !string.IsNullOrWhiteSpace(settings.General.SupportRequestRecipient)
           && CreateEmailService(settings).CanSend;

    /// <summary>
    /// Makes no CanSend check of its own.
    /// </summary>
    public static Task SendErrorReportAsync(ApplicationSettings settings, Exception exception)
        => CreateEmailService(settings).SendAsync(CreateErrorReport(settings, exception));

    public static EmailMessage CreateErrorReport(ApplicationSettings settings, Exception exception)
    {
        // The version may be null, which prints as empty text in the body.
        var version = typeof(SupportEmailService).Assembly.GetName().Version;
        return new EmailMessage
        {
            To = settings.General.SupportRequestRecipient,
            Subject = $"Kesinti Takip Hata Raporu - {Environment.MachineName}",
            Body = $"""
                Tarih: {DateTimeOffset.Now:dd.MM.yyyy HH:mm:ss zzz}
                Firma: {settings.ActivationCompanyTitle} {settings.ActivationCompanyName}
                Yetkili: {settings.ActivationAuthorizedPerson} {settings.ActivationPhone} {settings.ActivationEmail}
                Bilgisayar: {Environment.MachineName} / {Environment.UserName}
                İşletim Sistemi: {Environment.OSVersion}
                Uygulama Sürümü: {version}
                ERP: {settings.ErpType}

                Hata: {exception.Message}

                {exception}
                """,
        };
    }

    private static SmtpEmailService CreateEmailService(ApplicationSettings settings)
        => new(new SmtpSettings
        {
            Host = settings.Email.SmtpHost,
            Port = settings.Email.SmtpPort,
            UseSsl = settings.Email.UseSsl,
            From = settings.Email.From,
        });
}
