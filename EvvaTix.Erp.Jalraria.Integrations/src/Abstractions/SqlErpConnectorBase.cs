/*
 * Reads ERP personnel and payroll data from SQL Server views or tables whose names come either
 * from settings or from the ERP type's defaults. Each public method builds one SELECT, binds its
 * filters as string parameters and returns the rows as a DataTable. Every query opens and disposes
 * its own connection, so calls share no connection state. Subclasses only give the type name and
 * choose which ERP type's defaults apply.
 */
using System.Data;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using Microsoft.Data.SqlClient;

namespace EvvaTix.Erp.Jalraria.Integrations.Abstractions;

/// <summary>
/// SQL Server üzerinden okunan ERP'ler (Netsis, Logo, Logo J-HR On Premise) için soyut temel sınıf.
/// Her sorgu, ERP tipinin <see cref="ErpTypeExtensions.GetDefaultSourceNames"/> ile verilen
/// view/tablosunu okur; filtreler SQL parametresi olarak geçer.
///   Personel listesi → Employees, personel bilgisi → EmployeeDetails,
///   puantaj (net, KYK brüt, kesintiler) → AttendanceSummaries, KYK tanım → EarningDeductions.
/// </summary>
public abstract class SqlErpConnectorBase : IErpConnector
{
    private readonly string _connectionString;
    /// <summary>
    /// These names go into the SQL text as they stand, not as parameters, so each must be a valid
    /// SQL Server object name.
    /// </summary>
    private readonly (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions) _sources;

    public abstract string ErpType { get; }

    /// <param name="sources">Ayarlardaki kaynak isimleri; verilmezse ERP tipinin varsayılanları.</param>
    protected SqlErpConnectorBase(string connectionString, Domain.Erp.ErpType erpType, (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources)
    {
        _connectionString = connectionString;
        // A null tuple takes all four defaults. A tuple that is supplied is used whole, with no
        // per-entry fallback.
        _sources = sources ?? erpType.GetDefaultSourceNames();
    }

    private async Task<DataTable> QueryAsync(string sql, params (string Name, string Value)[] parameters)
    {
        await using var connection = new SqlConnection(_connectionString);
        await connection.OpenAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            // Every value is sent as a string parameter; the period filter converts year and month
            // back to numbers inside SQL.
            command.Parameters.AddWithValue(name, value);
        }

        var table = new DataTable();
        await using var reader = await command.ExecuteReaderAsync();
        table.Load(reader);
        return table;
    }

    /// <summary>
    /// try_cast makes month "3" and "03" match alike. A value that is not a number becomes null and
    /// matches no row.
    /// </summary>
    private const string Donem = "try_cast(YIL as int) = try_cast(@yil as int) and try_cast(AY as int) = try_cast(@ay as int)";

    public async Task<DataTable> GetPersonelListesiAsync()
        => PersonelColumns.AddAdSoyad(await QueryAsync($"select * from {_sources.Employees}"));

    public Task<DataTable> GetPersonelBilgiAsync(string tc)
        => QueryAsync($"select * from {_sources.EmployeeDetails} where TC = @tc", ("@tc", tc));

    public Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay)
        => QueryAsync($"select * from {_sources.AttendanceSummaries} where TC = @tc and {Donem}",
            ("@tc", tc), ("@yil", yil), ("@ay", ay));

    public Task<DataTable> GetKykTanimAsync()
        => QueryAsync($"select * from {_sources.EarningDeductions}");

    public Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay)
        => QueryAsync($"select * from {_sources.AttendanceSummaries} where SICILNO = @sicilNo and {Donem}",
            ("@sicilNo", sicilNo), ("@yil", yil), ("@ay", ay));

    public Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay)
        => QueryAsync($"select * from {_sources.AttendanceSummaries} where {Donem}", ("@yil", yil), ("@ay", ay));
}
