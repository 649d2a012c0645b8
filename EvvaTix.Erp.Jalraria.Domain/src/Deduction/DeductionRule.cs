/*
 * Links a rule to a deduction case by DeductionCaseId and carries a national id, case number,
 * earning and deduction codes and an amount-or-rate value, all as nullable strings, plus an
 * IsSelected flag.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Deduction;

public sealed class DeductionRule : Entity<int>
{
    public DeductionRule() { }

    public long DeductionCaseId { get; private set; }
    public string? EmployeeNationalId { get; private set; }
    public string? CaseNumber { get; private set; }
    public string? EarningCode { get; private set; }
    public string? AmountOrRate { get; private set; }
    public string? Value { get; private set; }
    public string? DeductionCode { get; private set; }
    public bool IsSelected { get; private set; }
}
