using System.Data;

using EvvaTix.Erp.Jalraria.Domain.Erp;
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.LogoJHR;

/// <summary>
/// Logo J-HR (web servis) bağlantı adaptörü.
/// </summary>
public sealed class LogoJHRConnector : WebServiceErpConnectorBase
{
    public override string ErpType => "LogoJHR";

    private readonly (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions) Sources;

    /// <param name="sources">Ayarlardaki servis isimleri; verilmezse ERP tipinin varsayılanları.</param>
    public LogoJHRConnector(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "", (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(baseUrl, companyCode, userName, password, apiKey, apiSecret)
    {
        Sources = sources ?? Domain.Erp.ErpType.LogoJHR.GetDefaultSourceNames();
    }

    public override async Task<DataTable> GetPersonelListesiAsync()
        => PersonelColumns.AddAdSoyad(await GetTableAsync(Sources.Employees));

    public override Task<DataTable> GetPersonelBilgiAsync(string tc)
        => GetTableAsync(Sources.EmployeeDetails, ("tc", tc));

    public override Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("tc", tc), ("yil", yil), ("ay", ay));

    public override Task<DataTable> GetKykTanimAsync()
        => GetTableAsync(Sources.EarningDeductions);

    public override Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("sicilNo", sicilNo), ("yil", yil), ("ay", ay));

    public override Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("yil", yil), ("ay", ay));
}
