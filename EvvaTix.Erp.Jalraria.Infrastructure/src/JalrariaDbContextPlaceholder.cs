/*
 * Holds only a constant descriptive name string, with no instance members or behavior.
 */
namespace EvvaTix.Erp.Jalraria.Infrastructure.Persistence;

public sealed class JalrariaDbContextPlaceholder
{
    public const string Name = "Kesinti Takip veritabani EF Core context iskeleti";
}
