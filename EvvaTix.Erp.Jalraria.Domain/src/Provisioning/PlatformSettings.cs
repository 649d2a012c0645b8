/*
 * Internal default settings for the platform: theme, email, storage, general, backup and migration
 * sections. Each section comes from an object initializer, so these values apply whenever a new
 * instance is created and nothing replaces them.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

internal sealed class PlatformSettings
{
    public string Theme { get; set; } = "Windows11Dark";

    /// <summary>
    /// Email starts enabled on port 587 with SSL, but From is empty and To has no recipients.
    /// </summary>
    public EmailOptions Email { get; set; } = new()
    {
        Enabled = true,
        Provider = "GoDaddy",
        SmtpHost = "smtpout.secureserver.net",
        SmtpPort = 587,
        UseSsl = true,
        From = "",
        To = []
    };

    /// <summary>
    /// Storage upload tuning: a 100 MB threshold, 64 MB parts and two parallel uploads.
    /// </summary>
    public StorageOptions Storage { get; set; } = new()
    {
        Enabled = true,

        BucketName = "chrono-backup",
        Endpoint = "s3.storage.example",
        AccessKey = "<access-key>",
        SecretKey = "<secret-key>",
        UseSSL = true,

        ChunkedUploadThresholdMb = 100,
        MultipartChunkSizeMb = 64,
        ParallelUploadCount = 2,
    };

    /// <summary>
    /// Sets only the two recipients; the other GeneralOptions values keep their defaults.
    /// </summary>
    public GeneralOptions General { get; set; } = new()
    {
        ActivationRequestRecipient = "kayit@onboarding.example",
        SupportRequestRecipient = "destek@onboarding.example",
    };

    /// <summary>
    /// Backups go under the "mssql-databases" remote prefix.
    /// </summary>
    public BackupOptions Backup { get; set; } = new()
    {
        RemotePrefix = "mssql-databases"
    };

    public MigrationOptions Migration { get; set; } = new();

}
