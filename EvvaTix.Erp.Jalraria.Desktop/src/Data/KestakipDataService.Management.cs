/*
 * Saves enforcement offices and their bank accounts: a null or non-positive ID inserts and returns
 * the new identity, otherwise the row is updated and the given ID returned. It also removes a row
 * from a named table, either by flagging it or by deleting it.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Data;

public sealed partial class KestakipDataService
{
    /// <summary>
    /// Passes empty strings for city, phone, e-mail and contact, so updating an existing office
    /// through this overload overwrites those four columns with empty text.
    /// </summary>
    public async Task<int> SaveEnforcementOfficeAsync(int? id, string name)
        => await SaveEnforcementOfficeAsync(id, name, string.Empty, string.Empty, string.Empty, string.Empty);

    public async Task<int> SaveEnforcementOfficeAsync(int? id, string name, string city, string phone, string email, string contactPerson)
    {
        var values = new Dictionary<string, object?> { ["@name"] = name, ["@city"] = city, ["@phone"] = phone, ["@email"] = email, ["@contactPerson"] = contactPerson };
        if (!id.HasValue || id.Value <= 0)
            return await ExecuteScalarIntAsync("insert into dbo.ATA_T_ICRADAIRESI_KESTAKIP (IcraDai, Sehir, Telefon, EPosta, KontaktKisi)\nvalues (@name, @city, @phone, @email, @contactPerson);\nselect cast(scope_identity() as int);", values);

        values["@id"] = id;
        await ExecuteAsync("update dbo.ATA_T_ICRADAIRESI_KESTAKIP\nset IcraDai = @name, Sehir = @city, Telefon = @phone, EPosta = @email, KontaktKisi = @contactPerson\nwhere ID = @id", values);
        return id.Value;
    }

    public async Task<int> SaveBankAsync(int? id, int officeId, string title, string iban, string accountNumber)
    {
        var values = new Dictionary<string, object?> { ["@id"] = id, ["@officeId"] = officeId, ["@title"] = title, ["@iban"] = iban, ["@accountNumber"] = accountNumber };
        if (!id.HasValue || id.Value <= 0)
            return await ExecuteScalarIntAsync("insert into dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP (IcraDai_ID, UNVAN, IBAN, HESAPNO)\nvalues (@officeId, @title, @iban, @accountNumber);\nselect cast(scope_identity() as int);", values);

        await ExecuteAsync("update dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP\nset IcraDai_ID = @officeId, UNVAN = @title, IBAN = @iban, HESAPNO = @accountNumber\nwhere ID = @id", values);
        return id.Value;
    }

    /// <summary>
    /// quotename wraps the given name in brackets under dbo. If that table has an IsDelete column,
    /// the row is flagged with IsDelete = 1; otherwise it is deleted. The ID reaches sp_executesql
    /// as a typed parameter rather than as text in the statement.
    /// </summary>
    public Task SoftDeleteAsync(string tableName, int id)
        => ExecuteAsync("""
declare @table nvarchar(300) = N'dbo.' + quotename(@tableName);
declare @sql nvarchar(max) = case when col_length(@table, N'IsDelete') is not null
    then N'update ' + @table + N' set IsDelete = 1 where ID = @id;'
    else N'delete from ' + @table + N' where ID = @id;' end;
exec sp_executesql @sql, N'@id int', @id = @id;
""", new Dictionary<string, object?> { ["@tableName"] = tableName, ["@id"] = id });
}
