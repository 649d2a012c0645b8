using System.Data;

using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.Dia;

/// <summary>
/// Dia ERP bağlantı adaptörü.
/// </summary>
public sealed class DiaErpConnector : WebServiceErpConnectorBase
{
    public override string ErpType => "Dia";

    /// <param name="sources">Ayarlardaki servis isimleri; verilmezse ERP tipinin varsayılanları.</param>
    public DiaErpConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "", (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(Domain.Erp.ErpType.Dia, sources, baseUrl, companyCode, userName, password, apiKey, apiSecret) { }

    /// <summary>
    /// With no token URL, requests are authenticated only by the X-Api-Key header, and only when
    /// ApiKey is non-blank.
    /// </summary>
    protected override string? GetTokenUrl() => null; // Dia API Key ile çalışır, OAuth yok
}
