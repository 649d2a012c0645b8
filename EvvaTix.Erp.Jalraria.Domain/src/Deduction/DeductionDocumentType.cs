namespace EvvaTix.Erp.Jalraria.Domain.Deduction;

/// <summary>
/// Stored as a byte, it starts at 1, so the default 0 matches no member.
/// </summary>
public enum DeductionDocumentType : byte
{
    IncomingDocument = 1, // Gelen Evrak
    OutgoingDocument = 2, // Giden Evrak
    PaymentReceipt = 3, // Ödeme Makbuzu
}
