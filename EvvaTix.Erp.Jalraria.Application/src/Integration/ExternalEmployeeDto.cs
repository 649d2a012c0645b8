namespace EvvaTix.Erp.Jalraria.Application.Integration;

/// <summary>
/// Entegrasyon için çalışan senkronizasyon DTO'su.
/// </summary>
public sealed record ExternalEmployeeDto(
    string? NationalId,
    string? RegistryNumber,
    string? FirstName,
    string? LastName,
    string? WorkplaceCode,
    DateOnly? ExitDate,
    string? KykStatus);
