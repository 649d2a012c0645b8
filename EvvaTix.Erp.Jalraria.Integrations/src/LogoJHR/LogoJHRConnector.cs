using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.LogoJHR;

/// <summary>
/// Logo J-HR (web servis) bağlantı adaptörü.
/// </summary>
public sealed class LogoJHRConnector : WebServiceErpConnectorBase
{
    public override string ErpType => "LogoJHR";

    /// <param name="sources">Ayarlardaki servis isimleri; verilmezse ERP tipinin varsayılanları.</param>
    public LogoJHRConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "", (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(Domain.Erp.ErpType.LogoJHR, sources, baseUrl, companyCode, userName, password, apiKey, apiSecret) { }
}
