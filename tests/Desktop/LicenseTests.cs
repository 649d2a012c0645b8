/*
 * Exercises the local client licence service against a licence file in a per-test temporary
 * directory, which Dispose deletes with its contents. One test writes files that each fail one
 * check and reads the status and message of every refusal. The other points activation at a
 * loopback HTTP server that answers 403 and checks that no licence file is written.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using EvvaTix.Erp.Jalraria.Application.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Licensing;

namespace EvvaTix.Erp.Jalraria.Tests.Desktop;

public sealed class LicenseTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
    private string LicenseFile => Path.Combine(_dir, "activation.calritix");

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Serializes a licence with the given machine hash and expiry to the test path, then validates
    /// it with a fresh service that reads that file.
    /// </summary>
    private ClientLicenseValidationResult ValidateWith(string machineHash, DateTimeOffset expiresAt)
    {
        File.WriteAllText(LicenseFile, JsonSerializer.Serialize(new LocalClientLicense
        {
            TenantCode = "T1", MachineHash = machineHash, ExpiresAt = expiresAt,
            ActivationServerUrl = "", Signature = Convert.ToBase64String(new byte[256]),
        }));
        return new LocalClientLicenseService(LicenseFile).Validate();
    }

    [Fact]
    public void EachRefusalHasItsStatus()
    {
        var here = LocalClientLicenseService.ComputeMachineHash();
        var nextYear = DateTimeOffset.UtcNow.AddYears(1);

        // Runs before any file exists, so this is the missing-file case.
        var missing = new LocalClientLicenseService(LicenseFile).Validate();
        var otherMachine = ValidateWith("0000", nextYear);
        var expired = ValidateWith(here, DateTimeOffset.UtcNow.AddDays(-1));
        // This licence has the real machine hash and a future expiry, so only the signature check
        // is left to refuse it.
        var badSignature = ValidateWith(here, nextYear);

        Assert.Equal(ClientLicenseStatus.Deactivated, missing.Status);
        Assert.Equal((ClientLicenseStatus.Revoked, "Lisans başka bir bilgisayar için verilmiş."), (otherMachine.Status, otherMachine.Message));
        Assert.Equal(ClientLicenseStatus.Expired, expired.Status);
        Assert.Equal((ClientLicenseStatus.Revoked, "Lisans imzası doğrulanamadı."), (badSignature.Status, badSignature.Message));
        // Whatever the status, none of the four results allows use.
        Assert.All(new[] { missing, otherMachine, expired, badSignature }, r => Assert.False(r.AllowsUse));
    }

    [Fact]
    public async Task RefusedActivationStoresNothing()
    {
        // Starting a TcpListener on port 0 and stopping it again yields a free port number for the
        // HttpListener prefix.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // The single expected request is answered with 403 and a text body, and the response is
        // closed without blocking.
        var refuse = server.GetContextAsync().ContinueWith(t =>
        {
            t.Result.Response.StatusCode = 403;
            t.Result.Response.Close(Encoding.UTF8.GetBytes("Geçersiz aktivasyon kodu"), false);
        });

        var result = await new LocalClientLicenseService(LicenseFile).ActivateAsync(
            new ClientLicenseActivationRequest("T1", "KOD-1", $"http://127.0.0.1:{port}/aktivasyon"));
        // Awaited so that the handler has finished before the assertions run.
        await refuse;

        Assert.False(result.AllowsUse);
        Assert.Contains("Geçersiz aktivasyon kodu", result.Message);
        // The server's body text must reach the result message, and the refused activation must
        // leave no licence file on disk.
        Assert.False(File.Exists(LicenseFile));
    }
}
