/*
 * Reads Logo J-HR On Premise data through the shared SQL Server connector. Its ERP type selects
 * the default source names used when none are passed in.
 */
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.LogoJHROnPremise;

/// <summary>
/// Logo J-HR On Premise (SQL Server) bağlantı adaptörü.
/// </summary>
public sealed class LogoJHROnPremiseErpConnector : SqlErpConnectorBase
{
    public override string ErpType => "LogoJHROnPremise";

    public LogoJHROnPremiseErpConnector(string connectionString,
        (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(connectionString, Domain.Erp.ErpType.LogoJHROnPremise, sources) { }
}
