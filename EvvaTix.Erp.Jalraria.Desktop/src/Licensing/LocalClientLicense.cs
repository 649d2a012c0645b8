/*
 * Plain settable record of a client license: tenant and machine identifiers, activation, expiry
 * and last-validation times, an activation server address and a signature string. It holds no
 * logic of its own.
 */
namespace EvvaTix.Erp.Jalraria.Desktop.Licensing;

public sealed class LocalClientLicense
{
    public string TenantCode { get; set; } = string.Empty;
    public string MachineHash { get; set; } = string.Empty;
    public DateTimeOffset ActivatedAt { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
    public DateTimeOffset LastValidatedAt { get; set; }
    public string ActivationServerUrl { get; set; }
    public string Signature { get; set; }
}
