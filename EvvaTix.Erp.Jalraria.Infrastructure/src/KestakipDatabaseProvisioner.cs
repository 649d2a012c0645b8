using System.Data.Common;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using Microsoft.Data.SqlClient;
using MySqlConnector;
using Npgsql;

namespace EvvaTix.Erp.Jalraria.Infrastructure.Persistence;

/// <summary>
/// Builds the Kestakip and ERP connection strings and creates the Kestakip database and its
/// tables when they are missing. Every step checks before it creates, so it runs on every start.
/// </summary>
public static partial class KestakipDatabaseProvisioner
{
    /// <summary>Connection string for the Kestakip database; a blank port means the provider's default.</summary>
    public static string BuildConnectionString(string server, string port, string database, string user, string password,
        bool integratedSecurity, bool trustServerCertificate, bool encrypt, KestakipDbProvider provider)
    {
        switch (provider)
        {
            case KestakipDbProvider.MySQL:
                var my = new MySqlConnectionStringBuilder { Server = server, Database = database, UserID = user, Password = password };
                if (!string.IsNullOrWhiteSpace(port)) my.Port = uint.Parse(port);
                if (encrypt) my.SslMode = trustServerCertificate ? MySqlSslMode.Required : MySqlSslMode.VerifyFull;
                return my.ConnectionString;
            case KestakipDbProvider.PostgreSQL:
                var pg = new NpgsqlConnectionStringBuilder { Host = server, Database = database };
                if (!integratedSecurity) { pg.Username = user; pg.Password = password; }
                if (!string.IsNullOrWhiteSpace(port)) pg.Port = int.Parse(port);
                if (encrypt) pg.SslMode = trustServerCertificate ? SslMode.Require : SslMode.VerifyFull;
                return pg.ConnectionString;
            default:
                return BuildErpConnectionString(server, port, database, user, password, integratedSecurity, trustServerCertificate, encrypt);
        }
    }

    /// <summary>Connection string for an ERP database; ERP databases are on SQL Server.</summary>
    public static string BuildErpConnectionString(string server, string port, string database, string user, string password,
        bool integratedSecurity, bool trustServerCertificate, bool encrypt)
    {
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = string.IsNullOrWhiteSpace(port) ? server : $"{server},{port.Trim()}",
            InitialCatalog = database,
            IntegratedSecurity = integratedSecurity,
            TrustServerCertificate = trustServerCertificate,
            Encrypt = encrypt,
        };
        if (!integratedSecurity)
        {
            builder.UserID = user;
            builder.Password = password;
        }
        return builder.ConnectionString;
    }

    /// <summary>Opens a SQL Server connection; throws with the server's message when it cannot.</summary>
    public static async Task VerifyConnectionAsync(string connectionString)
    {
        await using var connection = new SqlConnection(connectionString);
        await connection.OpenAsync();
    }

    /// <summary>Creates the database when it is missing, then the tables, columns and procedure that are missing.</summary>
    public static async Task EnsureAsync(string connectionString, string databaseName, KestakipDbProvider provider)
    {
        await using (var server = Open(ServerConnectionString(connectionString, provider), provider))
        {
            await server.OpenAsync();
            if (!await DatabaseExistsAsync(server, databaseName, provider))
                await ExecuteAsync(server, CreateDatabaseSql(databaseName, provider));
        }

        await using var connection = Open(connectionString, provider);
        await connection.OpenAsync();
        await EnsureSchemaAsync(connection, provider);
    }

    private static DbConnection Open(string connectionString, KestakipDbProvider provider) => provider switch
    {
        KestakipDbProvider.MySQL => new MySqlConnection(connectionString),
        KestakipDbProvider.PostgreSQL => new NpgsqlConnection(connectionString),
        _ => new SqlConnection(connectionString),
    };

    // The same settings without the database, to reach the server before the database exists.
    private static string ServerConnectionString(string connectionString, KestakipDbProvider provider) => provider switch
    {
        KestakipDbProvider.MySQL => new MySqlConnectionStringBuilder(connectionString) { Database = "" }.ConnectionString,
        KestakipDbProvider.PostgreSQL => new NpgsqlConnectionStringBuilder(connectionString) { Database = "postgres" }.ConnectionString,
        _ => new SqlConnectionStringBuilder(connectionString) { InitialCatalog = "master" }.ConnectionString,
    };

    private static async Task<bool> DatabaseExistsAsync(DbConnection connection, string databaseName, KestakipDbProvider provider)
    {
        await using var command = connection.CreateCommand();
        command.CommandText = provider switch
        {
            KestakipDbProvider.MySQL => "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name",
            KestakipDbProvider.PostgreSQL => "SELECT COUNT(*) FROM pg_database WHERE datname = @name",
            _ => "SELECT COUNT(*) FROM sys.databases WHERE name = @name",
        };
        AddParameter(command, "@name", databaseName);
        return Convert.ToInt32(await command.ExecuteScalarAsync()) > 0;
    }

    // A database name can't be a parameter: it is quoted as an identifier instead.
    private static string CreateDatabaseSql(string databaseName, KestakipDbProvider provider) => provider switch
    {
        KestakipDbProvider.MySQL => $"CREATE DATABASE `{databaseName.Replace("`", "``")}` CHARACTER SET utf8mb4",
        KestakipDbProvider.PostgreSQL => $"CREATE DATABASE \"{databaseName.Replace("\"", "\"\"")}\" ENCODING 'UTF8'",
        _ => $"CREATE DATABASE [{databaseName.Replace("]", "]]")}]",
    };

    private static async Task ExecuteAsync(DbConnection connection, string sql)
    {
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        await command.ExecuteNonQueryAsync();
    }
}
