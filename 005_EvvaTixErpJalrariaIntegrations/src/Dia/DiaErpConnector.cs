using System.Data;

using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.Dia;

/// <summary>
/// Dia ERP bağlantı adaptörü.
/// </summary>
public sealed class DiaErpConnector : WebServiceErpConnectorBase
{
    public override string ErpType => "Dia";

    public DiaErpConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "")
        : base(baseUrl, companyCode, userName, password, apiKey, apiSecret) { }

    /// <summary>
    /// With no token URL, requests are authenticated only by the X-Api-Key header, and only when
    /// ApiKey is non-blank.
    /// </summary>
    protected override string? GetTokenUrl() => null; // Dia API Key ile çalışır, OAuth yok

    /// <summary>
    /// This method is not async, so the exception is thrown at the call itself, before any Task
    /// exists. This differs from the Logo Bulut connector, where the throw waits until the task is
    /// awaited.
    /// </summary>
    public override Task<DataTable> GetPersonelListesiAsync()
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");

    public override Task<DataTable> GetPersonelBilgiAsync(string tc)
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");

    public override Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay)
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");

    public override Task<DataTable> GetKykTanimAsync()
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");

    public override Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay)
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");

    public override Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay)
        => throw new NotImplementedException("Dia ERP entegrasyonu henüz tamamlanmadı.");
}
