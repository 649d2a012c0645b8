/*
 * Reads Netsis data through the shared SQL Server connector, passing the Netsis ERP type so that
 * its default source names apply when no names are given.
 */
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.Netsis;

/// <summary>
/// Netsis ERP (SQL Server) bağlantı adaptörü.
/// </summary>
public sealed class NetsisErpConnector : SqlErpConnectorBase
{
    public override string ErpType => "Netsis";

    public NetsisErpConnector(string connectionString,
        (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources = null)
        : base(connectionString, Domain.Erp.ErpType.Netsis, sources) { }
}
