namespace EvvaTix.Erp.Jalraria.Application.Licensing;

/// <summary>
/// Lisans doğrulama durumu.
/// </summary>
public enum ClientLicenseStatus
{
    /// <summary>
    /// Being value 0, an unset status is ServerUnavailable; AllowsUse rejects it.
    /// </summary>
    ServerUnavailable,

    Valid,

    GracePeriod,

    Expired,

    Revoked,

    Deactivated,
}
