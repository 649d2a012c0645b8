/*
 * Reads Logo data through the shared SQL Server connector, passing the Logo ERP type so that its
 * default source names apply when no names are given.
 */
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.Logo;

/// <summary>
/// Logo Tiger / Go (SQL Server) bağlantı adaptörü.
/// </summary>
public sealed class LogoErpConnector : SqlErpConnectorBase
{
    public override string ErpType => "Logo";

    public LogoErpConnector(string connectionString,
        (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(connectionString, Domain.Erp.ErpType.Logo, sources) { }
}
