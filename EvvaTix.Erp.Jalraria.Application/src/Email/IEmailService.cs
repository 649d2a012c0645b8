namespace EvvaTix.Erp.Jalraria.Application.Email;

/// <summary>
/// E-posta gönderim sözleşmesi.
/// </summary>
public interface IEmailService
{
    bool CanSend { get; }

    Task SendAsync(EmailMessage message, CancellationToken ct = default);
}
