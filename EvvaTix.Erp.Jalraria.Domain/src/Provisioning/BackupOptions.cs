/*
 * Holds a single backup setting, a remote prefix that starts out empty.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public sealed class BackupOptions
{
    public string RemotePrefix { get; set; } = string.Empty;
}
