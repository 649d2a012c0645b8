/*
 * Runs the service's SQL over a new SqlConnection built from the application settings, and holds
 * the ERP connector that supplies personnel data. QueryAsync, ExecuteAsync and
 * ExecuteScalarIntAsync each open a connection, run the compatibility schema batch, bind
 * parameters and execute, then dispose the command, reader and connection. Because the schema
 * batch runs before the caller's SQL, queries may rely on the office contact columns and the sync
 * history table existing.
 */
using System.Data;
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;
using Microsoft.Data.SqlClient;
using EvvaTix.Erp.Jalraria.Desktop.Security;


namespace EvvaTix.Erp.Jalraria.Desktop.Data;

public sealed partial class KestakipDataService
{
    private readonly IErpConnector _erp;
    /// <summary>
    /// CreateConnection reads the settings again for each connection; this class caches no
    /// connection string.
    /// </summary>
    private readonly ApplicationSettingsStore _settingsStore = new();

    public KestakipDataService(IErpConnector erpConnector)
    {
        _erp = erpConnector;
    }

    /// <summary>
    /// DataTable.Load consumes the reader; in batches with if/else branches, only the branch that
    /// runs returns rows.
    /// </summary>
    public async Task<DataTable> QueryAsync(string sql, IReadOnlyDictionary<string, object?>? parameters = null)
    {
        await using var connection = CreateConnection();
        await connection.OpenAsync();
        await EnsureCompatibilitySchemaAsync(connection);
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        AddParameters(command, parameters);
        var table = new DataTable();
        await using var reader = await command.ExecuteReaderAsync();
        table.Load(reader);
        return table;
    }

    public async Task<int> ExecuteAsync(string sql, IReadOnlyDictionary<string, object?>? parameters = null)
    {
        await using var connection = CreateConnection();
        await connection.OpenAsync();
        await EnsureCompatibilitySchemaAsync(connection);
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        AddParameters(command, parameters);
        return await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Convert.ToInt32 gives 0 when the command returns no row at all and throws when the value is
    /// DBNull.
    /// </summary>
    public async Task<int> ExecuteScalarIntAsync(string sql, IReadOnlyDictionary<string, object?>? parameters = null)
    {
        await using var connection = CreateConnection();
        await connection.OpenAsync();
        await EnsureCompatibilitySchemaAsync(connection);
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        AddParameters(command, parameters);
        var value = await command.ExecuteScalarAsync();
        return Convert.ToInt32(value);
    }
    private SqlConnection CreateConnection()
    {
        var settings = _settingsStore.Read();
        return new SqlConnection(
            Infrastructure.Persistence.KestakipDatabaseProvisioner.BuildConnectionString(
                settings.ServerName, settings.KestakipPort, settings.KestakipDatabaseName,
                settings.SqlUserName, settings.SqlPassword, settings.UseIntegratedSecurity,
                settings.TrustServerCertificate, settings.Encrypt, settings.KestakipProvider));
    }

    /// <summary>
    /// Null values are sent as DBNull.Value, because SqlClient does not send a parameter whose
    /// Value is null and the command then fails for a missing parameter; AddWithValue infers the
    /// SQL type from each value.
    /// </summary>
    private static void AddParameters(SqlCommand command, IReadOnlyDictionary<string, object?>? parameters)
    {
        if (parameters is null) return;
        foreach (var (key, value) in parameters)
            command.Parameters.AddWithValue(key, value ?? DBNull.Value);
    }

    /// <summary>
    /// Each alter and the create are guarded by existence checks, so repeating the batch before
    /// every command changes nothing once the schema is current.
    /// </summary>
    private static async Task EnsureCompatibilitySchemaAsync(SqlConnection connection)
    {
        await using var command = connection.CreateCommand();
        command.CommandText = """
if object_id(N'dbo.ATA_T_ICRADAIRESI_KESTAKIP', N'U') is not null
begin
    if col_length(N'dbo.ATA_T_ICRADAIRESI_KESTAKIP', N'Sehir') is null
        alter table dbo.ATA_T_ICRADAIRESI_KESTAKIP add Sehir nvarchar(100) null;
    if col_length(N'dbo.ATA_T_ICRADAIRESI_KESTAKIP', N'Telefon') is null
        alter table dbo.ATA_T_ICRADAIRESI_KESTAKIP add Telefon nvarchar(50) null;
    if col_length(N'dbo.ATA_T_ICRADAIRESI_KESTAKIP', N'EPosta') is null
        alter table dbo.ATA_T_ICRADAIRESI_KESTAKIP add EPosta nvarchar(150) null;
    if col_length(N'dbo.ATA_T_ICRADAIRESI_KESTAKIP', N'KontaktKisi') is null
        alter table dbo.ATA_T_ICRADAIRESI_KESTAKIP add KontaktKisi nvarchar(150) null;
end

if object_id(N'dbo.ATA_T_SYNC_HISTORY_JALRARIA', N'U') is null
begin
    create table dbo.ATA_T_SYNC_HISTORY_JALRARIA
    (
        ID int identity(1,1) not null primary key,
        TriggeredBy nvarchar(150) null,
        StartedAt datetime2 not null,
        FinishedAt datetime2 null,
        Status nvarchar(50) not null,
        Message nvarchar(1000) null,
        AffectedCount int not null default 0
    );
end
""";
        await command.ExecuteNonQueryAsync();
    }
}
