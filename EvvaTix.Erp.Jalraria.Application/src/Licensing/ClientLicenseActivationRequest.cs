namespace EvvaTix.Erp.Jalraria.Application.Licensing;

/// <summary>
/// İstemci aktivasyonu için API isteği.
/// </summary>
public sealed record ClientLicenseActivationRequest(
    string TenantCode,
    string ActivationCode,
    string ActivationServerUrl);
