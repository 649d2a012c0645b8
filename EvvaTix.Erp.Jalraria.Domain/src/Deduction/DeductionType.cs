/*
 * Names a deduction type and carries two flags, IsLocked and HasPriority, with no behaviour.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Deduction;

public sealed class DeductionType : Entity<int>
{
    public DeductionType() { }

    public string Name { get; private set; } = string.Empty;
    public bool IsLocked { get; private set; }
    public bool HasPriority { get; private set; }
}
