namespace EvvaTix.Erp.Jalraria.Application.Licensing;

/// <summary>
/// Sunucu doğrulaması sonucu.
/// </summary>
public sealed record ClientLicenseValidationResult(
    ClientLicenseStatus Status,
    string Message,
    string? TenantCode,
    DateTimeOffset? ExpiresAt,
    DateTimeOffset? LastValidatedAt)
{
    /// <summary>
    /// İstemcinin kullanıma devam edebilmesi için durum uygun mu.
    /// </summary>
    public bool AllowsUse => Status is ClientLicenseStatus.Valid or ClientLicenseStatus.GracePeriod;
}
