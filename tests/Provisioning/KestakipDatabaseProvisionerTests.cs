/*
 * Tests how the provisioner builds connection strings, checks a connection and creates the schema.
 * The string tests parse the built strings back with each provider's own builder. The closed-port
 * test needs no server. The creation test runs against MySQL and PostgreSQL servers found through
 * environment variables, does nothing when KESTAKIP_TEST_HOST is unset, and drops its uniquely
 * named database in finally whether or not the asserts pass.
 */
using System.Data.Common;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using EvvaTix.Erp.Jalraria.Infrastructure.Persistence;
using Microsoft.Data.SqlClient;
using MySqlConnector;
using Npgsql;

namespace EvvaTix.Erp.Jalraria.Tests.Provisioning;

// The database tests need the servers that .ci/run starts; without its settings they return early.
public class KestakipDatabaseProvisionerTests
{
    /// <summary>
    /// Read once for the class. When it is null, the creation test returns without touching any
    /// database.
    /// </summary>
    private static readonly string? Host = Environment.GetEnvironmentVariable("KESTAKIP_TEST_HOST");

    [Fact]
    public void ConnectionStringFollowsTheProvider()
    {
        // For SQL Server, host and port are joined as "srv,1444". With the flags false, true,
        // false, TrustServerCertificate comes back true.
        var sql = new SqlConnectionStringBuilder(KestakipDatabaseProvisioner.BuildConnectionString(
            "srv", "1444", "Kestakip", "sa", "pw", false, true, false, KestakipDbProvider.MSSQL));
        Assert.Equal(("srv,1444", "Kestakip", "sa", true), (sql.DataSource, sql.InitialCatalog, sql.UserID, sql.TrustServerCertificate));
        // With the first flag set and an empty port, the data source is the bare host, integrated
        // security is on and no user ID is kept.
        var integrated = new SqlConnectionStringBuilder(KestakipDatabaseProvisioner.BuildErpConnectionString(
            "srv", "", "NETSIS", "sa", "pw", true, false, true));
        Assert.Equal(("srv", true, ""), (integrated.DataSource, integrated.IntegratedSecurity, integrated.UserID));

        // MySQL keeps the port as its own setting, so "3307" parses to 3307.
        var my = new MySqlConnectionStringBuilder(KestakipDatabaseProvisioner.BuildConnectionString(
            "db", "3307", "Kestakip", "u", "pw", false, false, false, KestakipDbProvider.MySQL));
        Assert.Equal(("db", 3307u, "Kestakip", "u"), (my.Server, my.Port, my.Database, my.UserID));
        // An empty port for PostgreSQL reads back as 5432.
        var pg = new NpgsqlConnectionStringBuilder(KestakipDatabaseProvisioner.BuildConnectionString(
            "db", "", "Kestakip", "u", "pw", false, false, false, KestakipDbProvider.PostgreSQL));
        Assert.Equal(("db", 5432, "Kestakip", "u"), (pg.Host, pg.Port, pg.Database, pg.Username));
    }

    [Fact]
    public async Task VerifyConnectionFailsOnAClosedPort()
    {
        // Nothing is expected to listen on loopback port 1. The appended Connect Timeout=5 bounds
        // the wait, and the failure must arrive as a SqlException.
        var connectionString = KestakipDatabaseProvisioner.BuildErpConnectionString("127.0.0.1", "1", "NETSIS", "sa", "pw", false, true, false);
        await Assert.ThrowsAsync<SqlException>(() => KestakipDatabaseProvisioner.VerifyConnectionAsync(connectionString + ";Connect Timeout=5"));
    }

    [Theory]
    [InlineData(KestakipDbProvider.MySQL, "KESTAKIP_TEST_MYSQL_PORT")]
    [InlineData(KestakipDbProvider.PostgreSQL, "KESTAKIP_TEST_PG_PORT")]
    public async Task EnsureCreatesTheDatabaseTablesAndFirstUserAndRepeatsSafely(KestakipDbProvider provider, string portVariable)
    {
        if (Host is null) return;
        // Eight hex digits of a new GUID keep the database name unique for each run.
        var database = "kestakip_test_" + Guid.NewGuid().ToString("N")[..8];
        var connectionString = KestakipDatabaseProvisioner.BuildConnectionString(Host, Environment.GetEnvironmentVariable(portVariable)!,
            database, Environment.GetEnvironmentVariable("KESTAKIP_TEST_USER")!, Environment.GetEnvironmentVariable("KESTAKIP_TEST_PASSWORD")!,
            false, false, false, provider);
        // MySQL quotes identifiers with backticks and PostgreSQL with double quotes. The
        // current-schema function differs between them in the same way.
        var q = provider == KestakipDbProvider.MySQL ? "`" : "\"";
        var schema = provider == KestakipDbProvider.MySQL ? "DATABASE()" : "current_schema()";
        try
        {
            // The first call creates everything. A column is then dropped, and the second call
            // must restore it without failing on the objects that already exist.
            await KestakipDatabaseProvisioner.EnsureAsync(connectionString, database, provider);
            await Scalar(connectionString, provider, $"ALTER TABLE {q}ATA_T_HESAPDONEMKAPATMA_KESTAKIP{q} DROP COLUMN {q}Yıl{q}");
            await KestakipDatabaseProvisioner.EnsureAsync(connectionString, database, provider);

            // After both calls there are twelve tables in the schema, the Yıl column is back on
            // the KAPATMA table, and exactly one active user exists, named admin with password
            // admin.
            Assert.Equal(12L, Convert.ToInt64(await Scalar(connectionString, provider,
                $"SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = {schema}")));
            Assert.Equal("ATA_T_HESAPDONEMKAPATMA_KESTAKIP", await Scalar(connectionString, provider,
                $"SELECT TABLE_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = {schema} AND COLUMN_NAME = 'Yıl' AND TABLE_NAME LIKE '%KAPATMA%'"));
            Assert.Equal("admin:admin:1", await Scalar(connectionString, provider,
                $"SELECT CONCAT(MIN({q}UsersName{q}), ':', MIN({q}UserPassword{q}), ':', COUNT(*)) FROM {q}USERTABLE{q} WHERE {q}Aktif{q} = {(provider == KestakipDbProvider.MySQL ? "1" : "true")}"));
        }
        finally
        {
            // DROP DATABASE needs a connection outside the test database. For MySQL that means no
            // database at all. For PostgreSQL it means connecting through the postgres database
            // with pooling off.
            var server = provider == KestakipDbProvider.MySQL
                ? new MySqlConnectionStringBuilder(connectionString) { Database = "" }.ConnectionString
                : new NpgsqlConnectionStringBuilder(connectionString) { Database = "postgres", Pooling = false }.ConnectionString;
            // Clearing the Npgsql pools closes idle pooled connections to the test database, since
            // PostgreSQL will not drop a database that still has connections.
            NpgsqlConnection.ClearAllPools();
            await Scalar(server, provider, $"DROP DATABASE IF EXISTS {q}{database}{q}");
        }
    }

    /// <summary>
    /// Opens a new connection for each statement and returns the first column of the first row, or
    /// null.
    /// </summary>
    private static async Task<object?> Scalar(string connectionString, KestakipDbProvider provider, string sql)
    {
        await using DbConnection connection = provider == KestakipDbProvider.MySQL ? new MySqlConnection(connectionString) : new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        return await command.ExecuteScalarAsync();
    }
}
