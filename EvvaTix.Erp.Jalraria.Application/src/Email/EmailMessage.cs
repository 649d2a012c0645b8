namespace EvvaTix.Erp.Jalraria.Application.Email;

/// <summary>
/// Gönderilecek e-posta. To virgülle ayrılmış adres listesi olabilir.
/// </summary>
public sealed class EmailMessage
{
    public string To { get; set; } = string.Empty;
    public string? Cc { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public bool IsHtml { get; set; }
    public List<EmailAttachment> Attachments { get; } = new();
}

/// <summary>E-posta eki.</summary>
public sealed record EmailAttachment(string FileName, byte[] Content, string MediaType);
