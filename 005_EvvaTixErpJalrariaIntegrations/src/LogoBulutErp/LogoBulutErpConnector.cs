using System.Data;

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

    public LogoBulutErpConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "")
        : base(baseUrl, companyCode, userName, password, apiKey, apiSecret) { }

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
    /// Because this method is async, the NotImplementedException is stored in the returned task and
    /// surfaces only when the task is awaited, not at the call.
    /// </summary>
    public override async Task<DataTable> GetPersonelListesiAsync()
    {
        throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı. API dokümantasyonuna göre implement edilecek.");
    }

    /// <summary>
    /// All remaining queries throw the same way, so callers must handle NotImplementedException or
    /// never pick this ERP type.
    /// </summary>
    public override async Task<DataTable> GetPersonelBilgiAsync(string tc)
        => throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı.");

    public override async Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay)
        => throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı.");

    public override async Task<DataTable> GetKykTanimAsync()
        => throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı.");

    public override async Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay)
        => throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı.");

    public override async Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay)
        => throw new NotImplementedException("Logo Bulut ERP entegrasyonu henüz tamamlanmadı.");
}
