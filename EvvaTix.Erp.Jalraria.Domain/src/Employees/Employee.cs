/*
 * Holds an employee's identity and workplace data; activity and display name are derived on each
 * read.
 */
using EvvaTix.Erp.Jalraria.Domain.Common;

namespace EvvaTix.Erp.Jalraria.Domain.Employees;

public sealed class Employee : Entity<long>
{
    public Employee() { }

    public string NationalId { get; private set; } = string.Empty;
    public string RegistryNumber { get; private set; } = string.Empty;
    public string FirstName { get; private set; } = string.Empty;
    public string LastName { get; private set; } = string.Empty;
    /// <summary>
    /// Nullable, yet starts as an empty string rather than null.
    /// </summary>
    public string? WorkplaceCode { get; private set; } = string.Empty;
    public DateOnly? ExitDate { get; private set; }

    /// <summary>
    /// Any exit date, even a future one, marks the employee inactive.
    /// </summary>
    public bool IsActive => ExitDate is null;
    /// <summary>
    /// Trim drops the space when a part is empty: "Ali" with an empty last name gives "Ali"; both
    /// empty give "".
    /// </summary>
    public string FullName => $"{FirstName} {LastName}".Trim();
}
