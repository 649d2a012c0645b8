using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace EvvaTix.Erp.Jalraria.Desktop.Security;

/// <summary>
/// Reads and writes the .enc files (settings, provisioning) as JSON encrypted with AES-256-CBC. The
/// key is derived in code and is the same on every machine, because the installation package
/// writes the provisioning file elsewhere. The random IV is stored in front of the cipher text.
/// </summary>
public static class EncryptedSettingsFile
{
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Calritix/Lob/Jalraria/kestakip-settings"));

    public static T Read<T>(string path)
    {
        var data = File.ReadAllBytes(path);
        using var aes = Aes.Create();
        aes.Key = Key;
        var iv = data[..16];
        var json = aes.DecryptCbc(data.AsSpan(16), iv);
        return JsonSerializer.Deserialize<T>(json)
            ?? throw new InvalidDataException("Ayar dosyası boş: " + path);
    }

    public static void Write<T>(string path, T value)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(JsonSerializer.SerializeToUtf8Bytes(value), aes.IV);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllBytes(path, [.. aes.IV, .. cipher]);
    }
}
