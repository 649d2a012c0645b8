using System.Data;
using System.Text.Json;

using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.LogoBulutErp;

/// <summary>
/// Logo Bulut ERP (GO3) bağlantı adaptörü.
///
/// Logo Bulut ERP, Logo'nun bulut tabanlı versiyonudur. API tamamen farklıdır
/// ve Logo Tiger / Go SQL'den bağımsız çalışır.
/// </summary>
public sealed class LogoBulutErpConnector : WebServiceErpConnectorBase
{
    public override string ErpType => "LogoBulutErp";

    /// <param name="sources">Ayarlardaki servis isimleri; verilmezse ERP tipinin varsayılanları.</param>
    public LogoBulutErpConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "", (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(Domain.Erp.ErpType.LogoBulutErp, sources, baseUrl, companyCode, userName, password, apiKey, apiSecret) { }

    /// <summary>
    /// Logo Bulut ERP token endpoint: {BaseUrl}/auth/token
    /// </summary>
    protected override string? GetTokenUrl()
    {
        // A blank BaseUrl gives null, which the base class reads as "no token" and sends no
        // Authorization header.
        return !string.IsNullOrWhiteSpace(BaseUrl) ? $"{BaseUrl}/auth/token" : null;
    }

    /// <summary>
    /// Token URL'ine kullanıcı bilgileriyle (OAuth2 password grant; client = ApiKey/ApiSecret) POST
    /// atar; access_token önbelleğe alınır, expires_in verilmişse süresi dolana kadar kullanılır.
    /// </summary>
    protected override async Task<string?> GetTokenAsync()
    {
        var tokenUrl = GetTokenUrl();
        var cached = await base.GetTokenAsync();
        if (cached is not null || tokenUrl is null)
        {
            return cached;
        }

        using var response = await HttpClient.PostAsync(tokenUrl, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password",
            ["username"] = UserName,
            ["password"] = Password,
            ["client_id"] = ApiKey,
            ["client_secret"] = ApiSecret,
        }));
        response.EnsureSuccessStatusCode();
        using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        _cachedToken = json.RootElement.GetProperty("access_token").GetString();
        _tokenExpiry = json.RootElement.TryGetProperty("expires_in", out var expiresIn)
            ? DateTime.UtcNow.AddSeconds(expiresIn.GetInt32())
            : DateTime.MinValue;
        return _cachedToken;
    }
}
