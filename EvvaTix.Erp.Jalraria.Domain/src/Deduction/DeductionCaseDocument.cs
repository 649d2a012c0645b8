/*
 * Records one document attached to a deduction case: its type, date, file name and path, amount,
 * and whether it reflects to payroll. UniqueKey gets a fresh Guid each time an instance is
 * constructed.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Deduction;

public sealed class DeductionCaseDocument : Entity<long>
{
    public DeductionCaseDocument() { }

    public long DeductionCaseId { get; private set; }
    public DeductionDocumentType DocumentType { get; private set; }
    public DateOnly? DocumentDate { get; private set; }
    public Guid UniqueKey { get; private set; } = Guid.NewGuid();
    public string FileName { get; private set; } = string.Empty;
    public string? FilePath { get; private set; }
    public string? Description { get; private set; }
    public decimal Amount { get; private set; }
    public bool ShouldReflectToPayroll { get; private set; }
}
