/*
 * Lists the database engines selectable as a provider: MSSQL, MySQL and PostgreSQL.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Erp;

public enum KestakipDbProvider
{
    MSSQL = 0,
    MySQL = 1,
    PostgreSQL = 2,
}
