/*
 * Plain holder for outgoing-email settings: its strings start empty, its flags false, its port
 * zero and its recipient list an empty array.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public sealed class EmailOptions
{
    public bool Enabled { get; set; }

    public string Provider { get; set; } = string.Empty;

    public string SmtpHost { get; set; } = string.Empty;

    public int SmtpPort { get; set; }

    public bool UseSsl { get; set; }

    public string From { get; set; } = string.Empty;

    public string[] To { get; set; } = [];
}
