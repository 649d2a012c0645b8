using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Infrastructure.Persistence;

public static partial class KestakipDatabaseProvisioner
{
    // Schema scripts, run in order on the Kestakip database; each creates only what is missing.
    private static IEnumerable<string> SchemaScripts(KestakipDbProvider provider) => provider switch
    {
        KestakipDbProvider.MySQL => [],
        KestakipDbProvider.PostgreSQL => [],
        _ => [],
    };
}
