using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Integrations.LogoJHROnPremise;

/// <summary>
/// Logo J-HR On Premise (SQL Server) bağlantı adaptörü.
/// </summary>
public sealed class LogoJHROnPremiseErpConnector : SqlErpConnectorBase
{
    public override string ErpType => "LogoJHROnPremise";

    public LogoJHROnPremiseErpConnector(string connectionString)
        : base(connectionString, Domain.Erp.ErpType.LogoJHROnPremise) { }
}
