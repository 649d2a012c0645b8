/*
 * Keeps a machine-bound licence file and checks it. Validate reads the file at the configured path
 * and passes it to Check. ActivateAsync posts an activation request, stamps the returned licence
 * with the server URL and the current time, checks it the same way, and saves it only when the
 * result allows use. Check tests the machine hash, then the expiry, then the signature, and the
 * first failure sets the status. A missing or unreadable file gives Deactivated, and a server that
 * cannot be reached or parsed gives ServerUnavailable.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using EvvaTix.Erp.Jalraria.Application.Licensing;

namespace EvvaTix.Erp.Jalraria.Desktop.Licensing;

/// <summary>
/// Checks this machine's licence file (<see cref="AppPaths.ActivationFile"/> unless another path is
/// given) and runs the activation against the activation server. The activation server signs
/// "TenantCode|MachineHash|ExpiresAt (Unix seconds)" with its private key (RSA, SHA-256,
/// PKCS#1 v1.5); only its public key is here, so no licence can be made on the client.
/// </summary>
public sealed class LocalClientLicenseService
{
    /// <summary>
    /// Base64 of a DER SubjectPublicKeyInfo, the form ImportSubjectPublicKeyInfo reads in
    /// SignatureIsValid.
    /// </summary>
    private const string ActivationServerPublicKey =
        "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAuM3/I6Z+aD1Z9Fc1yti3eXuXnAii/+uo5vaNqJFJO9FSWhNUkMgCqsHKUj3454JkWt0yShRg32Pv4vA0o4L5U3J+2oK0zIHqSPBvAIQjsJOMUZM1iTkBPVp/E5ywPDWzaSgq+CIKwYUVpqBK7O9+23+LcfX6PEg8ZfTg7ZI4NxWRixI/paNYYemv7d/wWarOGZIPWwzGEJrMXjSVVXjBfdeBR0Rm/4HBIfHbHRUGHhKAudHMJcHoO2ZCAetmNmVZcg7d2kVieSYHuwFQIRAH1Z+uNFapgJyO95N+GRAGk/zIqHFnlyGC2k1aVJNtfs0BNG7oS3/UMGJxrTHOJNIxVwIDAQAB";

    private readonly string _path;

    public LocalClientLicenseService(string? activationFile = null)
    {
        // A null argument falls back to the application's activation file. Validate reads this
        // path and ActivateAsync writes it.
        _path = activationFile ?? AppPaths.ActivationFile;
    }

    /// <summary>Identifies this machine: SHA-256 of its name, as hex.</summary>
    public static string ComputeMachineHash()
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant())));

    /// <summary>
    /// A missing file, a read or access error, malformed JSON or a JSON null all give Deactivated
    /// with no tenant or dates; any other exception propagates.
    /// </summary>
    public ClientLicenseValidationResult Validate()
    {
        LocalClientLicense? license;
        try
        {
            license = File.Exists(_path) ? JsonSerializer.Deserialize<LocalClientLicense>(File.ReadAllText(_path)) : null;
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            license = null;
        }

        return license is null
            ? new ClientLicenseValidationResult(ClientLicenseStatus.Deactivated, "Lisans aktivasyonu bulunamadı.", null, null, null)
            : Check(license);
    }

    /// <summary>
    /// Sends the tenant and activation codes with this machine's hash to the activation server;
    /// the licence it returns is stored only when it passes the same check as <see cref="Validate"/>.
    /// </summary>
    public async Task<ClientLicenseValidationResult> ActivateAsync(ClientLicenseActivationRequest request, CancellationToken ct = default)
    {
        LocalClientLicense? license;
        try
        {
            // 30-second timeout; running past it, or cancelling through ct, raises
            // TaskCanceledException, which the filter below turns into ServerUnavailable.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            // PostAsJsonAsync uses web defaults, so the body carries camelCase names; the machine
            // name is sent alongside its hash.
            using var response = await http.PostAsJsonAsync(request.ActivationServerUrl, new
            {
                request.TenantCode,
                request.ActivationCode,
                MachineHash = ComputeMachineHash(),
                Environment.MachineName,
            }, ct);
            if (!response.IsSuccessStatusCode)
            {
                // The response body is appended to the message. With an empty body, Trim drops the
                // trailing space, giving for example "Aktivasyon reddedildi (403)."
                var reason = await response.Content.ReadAsStringAsync(ct);
                return new ClientLicenseValidationResult(ClientLicenseStatus.Deactivated,
                    $"Aktivasyon reddedildi ({(int)response.StatusCode}). {reason}".Trim(), request.TenantCode, null, null);
            }
            // A JSON null body yields null, handled below; a malformed body throws JsonException,
            // which the filter catches.
            license = await response.Content.ReadFromJsonAsync<LocalClientLicense>(ct);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException or NotSupportedException or InvalidOperationException or UriFormatException)
        {
            return new ClientLicenseValidationResult(ClientLicenseStatus.ServerUnavailable,
                "Aktivasyon sunucusuna ulaşılamadı: " + ex.Message, request.TenantCode, null, null);
        }

        if (license is null)
            return new ClientLicenseValidationResult(ClientLicenseStatus.ServerUnavailable,
                "Aktivasyon sunucusu lisans döndürmedi.", request.TenantCode, null, null);

        // Neither value is part of the signed text, so setting them here does not affect the
        // signature check.
        license.ActivationServerUrl = request.ActivationServerUrl;
        license.LastValidatedAt = DateTimeOffset.UtcNow;
        var result = Check(license);
        // A refused licence is not written, so any existing file stays as it was.
        if (result.AllowsUse)
        {
            // GetFullPath resolves a relative path against the current directory before its folder
            // is created.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path))!);
            File.WriteAllText(_path, JsonSerializer.Serialize(license));
        }
        return result;
    }

    private static ClientLicenseValidationResult Check(LocalClientLicense license)
    {
        // ComputeMachineHash returns upper-case hex, so the comparison ignores case and a
        // lower-case hash in the licence still matches.
        if (!string.Equals(license.MachineHash, ComputeMachineHash(), StringComparison.OrdinalIgnoreCase))
            return Refused(ClientLicenseStatus.Revoked, "Lisans başka bir bilgisayar için verilmiş.", license);

        // Order decides the status: a licence for another machine reports Revoked even when it has
        // also expired.
        if (license.ExpiresAt <= DateTimeOffset.UtcNow)
            return Refused(ClientLicenseStatus.Expired, "Lisans süresi dolmuş.", license);

        if (!SignatureIsValid(license))
            return Refused(ClientLicenseStatus.Revoked, "Lisans imzası doğrulanamadı.", license);

        return new ClientLicenseValidationResult(ClientLicenseStatus.Valid, "Lisans geçerli.",
            license.TenantCode, license.ExpiresAt, license.LastValidatedAt);
    }

    /// <summary>
    /// Tenant and dates are kept so the caller can show them beside the refusal.
    /// </summary>
    private static ClientLicenseValidationResult Refused(ClientLicenseStatus status, string message, LocalClientLicense license)
        => new(status, message, license.TenantCode, license.ExpiresAt, license.LastValidatedAt);

    private static bool SignatureIsValid(LocalClientLicense license)
    {
        byte[] signature;
        // A null signature becomes an empty array, which fails verification; malformed base64
        // fails at once.
        try { signature = Convert.FromBase64String(license.Signature ?? string.Empty); }
        catch (FormatException) { return false; }

        // ToUnixTimeSeconds drops fractions, so an ExpiresAt of 12:00:00.5 is verified as
        // 12:00:00.
        var data = Encoding.UTF8.GetBytes($"{license.TenantCode}|{license.MachineHash}|{license.ExpiresAt.ToUnixTimeSeconds()}");
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(ActivationServerPublicKey), out _);
        // A mismatch returns false rather than throwing.
        return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    }
}
