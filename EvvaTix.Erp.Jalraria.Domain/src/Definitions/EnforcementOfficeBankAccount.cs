/*
 * Gives an enforcement office one bank account, linked by EnforcementOfficeId, with a bank name
 * and optional IBAN and account number.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Definitions;

public sealed class EnforcementOfficeBankAccount : Entity<int>
{
    public EnforcementOfficeBankAccount() { }

    public int EnforcementOfficeId { get; private set; }
    public string BankName { get; private set; } = string.Empty;
    public string? Iban { get; private set; }
    public string? AccountNumber { get; private set; }
}
