/*
 * Builds a UTF-8 MailMessage from an EmailMessage, with its attachments and optional Cc, and sends
 * it through a new SmtpClient made from SmtpSettings on each call. CanSend checks the settings,
 * but SendAsync never consults it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace EvvaTix.Erp.Jalraria.Application.Email;

public sealed class SmtpEmailService : IEmailService
{
    private readonly SmtpSettings _settings;

    public SmtpEmailService(SmtpSettings settings) { _settings = settings; }

    /// <summary>
    /// True only when Host and From are both non-blank; Port and credentials are not checked.
    /// </summary>
    public bool CanSend => !string.IsNullOrWhiteSpace(_settings.Host) && !string.IsNullOrWhiteSpace(_settings.From);

    public async Task SendAsync(EmailMessage message, CancellationToken ct = default)
    {
        using var mail = new MailMessage
        {
            From = new MailAddress(_settings.From),
            Subject = message.Subject,
            Body = message.Body,
            IsBodyHtml = message.IsHtml,
            BodyEncoding = System.Text.Encoding.UTF8
        };
        mail.To.Add(message.To);
        foreach (var att in message.Attachments)
        {
            // Each attachment's bytes are wrapped in a stream, which is released when mail is
            // disposed.
            var ms = new MemoryStream(att.Content);
            mail.Attachments.Add(new Attachment(ms, att.FileName, att.MediaType));
        }
        // A blank Cc is skipped rather than added.
        if (!string.IsNullOrWhiteSpace(message.Cc)) mail.CC.Add(message.Cc!);

        using var client = new SmtpClient(_settings.Host, _settings.Port)
        {
            EnableSsl = _settings.UseSsl,
            Credentials = new NetworkCredential(_settings.Username, _settings.Password)
        };
        await client.SendMailAsync(mail, ct);
    }
}
