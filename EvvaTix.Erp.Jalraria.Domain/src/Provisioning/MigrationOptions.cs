namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public sealed class MigrationOptions
{
    public bool AutoMigrateLegacyTenantDatabase { get; set; } = true;

    /// <summary>
    /// This stays false until set; the timestamp, count and backup path below describe that run.
    /// </summary>
    public bool LegacyTenantDatabaseMigrated { get; set; } = false;

    // UTC zaman damgası — hangi tarihte migrate edildiği
    public DateTimeOffset? LegacyTenantDatabaseMigratedAtUtc { get; set; }

    // Kaç veritabanı migrate edildi
    public int LastTenantDatabaseMigratedCount { get; set; } = 0;

    /// <summary>
    /// This is empty, not null, when no backup path has been recorded.
    /// </summary>
    public string LastTenantDatabaseBackupPath { get; set; } = string.Empty;
}
