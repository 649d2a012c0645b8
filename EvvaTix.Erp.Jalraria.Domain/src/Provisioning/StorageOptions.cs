/*
 * Plain holder for object-storage settings: strings start empty, both flags false, and the three
 * size and count numbers stay zero until configuration sets them. Nothing here checks their
 * ranges.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Provisioning;

public sealed class StorageOptions
{
    public bool Enabled { get; set; }

    public string BucketName { get; set; } = string.Empty;
    public string Endpoint { get; set; } = string.Empty;
    public string AccessKey { get; set; } = string.Empty;
    public string SecretKey { get; set; } = string.Empty;
    public bool UseSSL { get; set; }

    public int ChunkedUploadThresholdMb { get; set; }
    public int MultipartChunkSizeMb { get; set; }
    public int ParallelUploadCount { get; set; }
}
