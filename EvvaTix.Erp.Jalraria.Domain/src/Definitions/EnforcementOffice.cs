/*
 * Defines a named enforcement office that owns a list of bank accounts, exposed to callers only as
 * read-only.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Definitions;

public sealed class EnforcementOffice : Entity<int>
{
    private readonly List<EnforcementOfficeBankAccount> _bankAccounts = new();

    public EnforcementOffice() { }

    public string Name { get; private set; } = string.Empty;

    public IReadOnlyCollection<EnforcementOfficeBankAccount> BankAccounts => _bankAccounts;
}
