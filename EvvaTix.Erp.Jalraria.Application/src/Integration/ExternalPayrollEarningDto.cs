namespace EvvaTix.Erp.Jalraria.Application.Integration;

/// <summary>
/// Entegrasyon için bordro kazanç DTO'su.
/// </summary>
public sealed record ExternalPayrollEarningDto(
    string? WorkplaceCode,
    string? RegistryNumber,
    string? Year,
    string? Month,
    string? Type,
    string? SequenceNumber,
    decimal NetAmount,
    string? KykStatus);
