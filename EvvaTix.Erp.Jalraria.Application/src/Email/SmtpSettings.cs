/*
 * Settings for an SMTP server connection; unless set, the port is 587, SSL is on and every string
 * starts empty.
 */
namespace EvvaTix.Erp.Jalraria.Application.Email;

/// <summary>
/// SMTP sunucu ayarları.
/// </summary>
public sealed class SmtpSettings
{
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; } = 587;
    public bool UseSsl { get; set; } = true;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string From { get; set; } = string.Empty;
}
