/*
 * Brings the Kestakip database schema up to date from a fixed table list. A listed table that has
 * no columns is created whole; otherwise only its missing columns are added, in list order.
 * ColumnType turns each short type code into the provider's SQL type, and Quote and TableName
 * render names in that provider's syntax. On SQL Server a case-copy procedure is added when it is
 * absent, and an empty user table then gets one first user. Every step runs on the single open
 * connection that EnsureAsync passes in, so the database must already exist.
 */
using System.Data.Common;
using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Infrastructure.Persistence;

public static partial class KestakipDatabaseProvisioner
{
    // The tables and columns that the data service's SQL reads and writes. Column types:
    // id (identity primary key), int, bit, money, text:N (N characters, "max" for long text),
    // date, now (date that defaults to the insert time), guid.
    private static readonly (string Table, (string Name, string Type)[] Columns)[] Tables =
    [
        ("ATA_T_KESINTITIP_KESTAKIP", [("ID", "id"), ("KesintiTip", "text:100"), ("Oncelik", "int")]),
        ("ATA_T_ICRADAIRESI_KESTAKIP", [("ID", "id"), ("IcraDai", "text:200"), ("Sehir", "text:100"), ("Telefon", "text:50"),
            ("EPosta", "text:150"), ("KontaktKisi", "text:150")]),
        ("ATA_T_ICRADAIRESIBANKA_KESTAKIP", [("ID", "id"), ("IcraDai_ID", "int"), ("UNVAN", "text:200"), ("IBAN", "text:50"),
            ("HESAPNO", "text:50")]),
        ("ATA_T_ICRADOSYA_KESTAKIP", [("ID", "id"), ("TC", "text:20"), ("DosyaNo", "text:50"), ("Alacakli", "text:200"),
            ("Tarih", "date"), ("KesintiTip_ID", "int"), ("IcraDairesi_ID", "int"), ("IcraDairesiBanka_ID", "int"),
            ("SabitKesinti", "bit"), ("SabitKesintiTutar", "money"), ("BorcTutar", "money"), ("Ektutar", "money"),
            ("OdenenTutar", "money"), ("Oncelik", "int"), ("DosyaNot", "text:max"), ("Durum", "bit"), ("Yil", "text:4"),
            ("Ay", "text:2"), ("KayTarihi", "now")]),
        ("ATA_T_KESINTIORANTANIM_KESTAKIP", [("ID", "id"), ("Secim", "bit"), ("IcraDosya_ID", "int"), ("DosyaNo", "text:50"),
            ("KazancTip", "text:50"), ("TutarOran", "text:20"), ("Deger", "money"), ("KesintiTip", "text:50")]),
        ("ATA_T_ICRADOSYAEKBELGE_KESTAKIP", [("ID", "id"), ("DonemKapatma_ID", "int"), ("IcraDosya_ID", "int"), ("Tarih", "date"),
            ("DosyaAdı", "text:250"), ("DosyaYolu", "text:500"), ("Aciklama", "text:500"), ("Tip", "int"), ("Tutar", "money"),
            ("UniqKey", "guid"), ("PuantajYansit", "bit")]),
        ("ATA_T_HESAPDONEMKAPATMA_KESTAKIP", [("ID", "id"), ("Yıl", "text:4"), ("Ay", "text:2")]),
        ("ATA_T_HESAPDONEMHAKEDIS_KESTAKIP", [("ID", "id"), ("ISYERI", "text:50"), ("SICILNO", "text:50"), ("MERNISNO", "text:20"),
            ("YIL", "text:4"), ("AY", "text:2"), ("NETI", "money"), ("DURUM", "bit")]),
        ("ATA_T_HESAPBASLIK_KESTAKIP", [("ID", "id"), ("DONEMKAPATMA_ID", "int"), ("DosyaNo", "text:50"), ("DosyaTip", "text:100"),
            ("SicilNo", "text:50"), ("AdSoyad", "text:200"), ("Sıra", "text:20"), ("ToplamTutar", "money"), ("Yil", "text:4"),
            ("Ay", "text:2"), ("CreateDate", "date")]),
        ("ATA_T_HESAPHAREKET_KESTAKIP", [("ID", "id"), ("Baslik_ID", "int"), ("SicilNo", "text:50"), ("KazancTip", "text:50"),
            ("KesintiTip", "text:100"), ("KesintiTutar", "money")]),
        ("ATA_T_SYNC_HISTORY_JALRARIA", [("ID", "id"), ("TriggeredBy", "text:150"), ("StartedAt", "date"), ("FinishedAt", "date"),
            ("Status", "text:50"), ("Message", "text:1000"), ("AffectedCount", "int")]),
        ("USERTABLE", [("ID", "id"), ("UsersName", "text:100"), ("UserPassword", "text:100"), ("YetkiDosyIslemleri", "bit"),
            ("YetkiHesaplamaIslemleri", "bit"), ("YetkiTanimlamaIslemleri", "bit"), ("Yetki4", "bit"), ("Yetki5", "bit"),
            ("Aktif", "bit")]),
    ];

    // Copies a case and its rules under a new file number (KestakipDataService.CopyDeductionCaseAsync).
    private const string CopyCaseProcedure = """
if object_id(N'dbo.ATA_P_KESINTI_DOSYA_VIRMAN_KOPYALA', N'P') is null
exec(N'create procedure dbo.ATA_P_KESINTI_DOSYA_VIRMAN_KOPYALA @oldFileNo nvarchar(50), @newFileNo nvarchar(50)
as
begin
    set nocount on;
    declare @oldId int = (select top 1 ID from dbo.ATA_T_ICRADOSYA_KESTAKIP where DosyaNo = @oldFileNo order by ID desc);
    if @oldId is null
    begin
        raiserror(N''Dosya bulunamadı: %s'', 16, 1, @oldFileNo);
        return;
    end
    insert into dbo.ATA_T_ICRADOSYA_KESTAKIP
        (TC, DosyaNo, Alacakli, Tarih, KesintiTip_ID, IcraDairesi_ID, IcraDairesiBanka_ID, SabitKesinti,
         SabitKesintiTutar, BorcTutar, Ektutar, OdenenTutar, Oncelik, DosyaNot, Durum, Yil, Ay)
    select TC, @newFileNo, Alacakli, Tarih, KesintiTip_ID, IcraDairesi_ID, IcraDairesiBanka_ID, SabitKesinti,
           SabitKesintiTutar, BorcTutar, Ektutar, OdenenTutar, Oncelik, DosyaNot, Durum, Yil, Ay
    from dbo.ATA_T_ICRADOSYA_KESTAKIP where ID = @oldId;
    declare @newId int = cast(scope_identity() as int);
    insert into dbo.ATA_T_KESINTIORANTANIM_KESTAKIP (Secim, IcraDosya_ID, DosyaNo, KazancTip, TutarOran, Deger, KesintiTip)
    select Secim, @newId, @newFileNo, KazancTip, TutarOran, Deger, KesintiTip
    from dbo.ATA_T_KESINTIORANTANIM_KESTAKIP where IcraDosya_ID = @oldId;
end')
""";

    /// <summary>
    /// Only creates and adds. Nothing is dropped, renamed or changed in type, so a column that
    /// already exists with a different type is kept as it is, and so is an extra column that is not
    /// in the list.
    /// </summary>
    private static async Task EnsureSchemaAsync(DbConnection connection, KestakipDbProvider provider)
    {
        foreach (var (table, columns) in Tables)
        {
            // A table counts as missing when the catalog returns no columns for it. On a fresh
            // database all twelve listed tables come back empty and are created with CREATE TABLE.
            var existing = await ExistingColumnsAsync(connection, table, provider);
            // In the ADD branch, SQL Server gets no COLUMN keyword because T-SQL's ALTER TABLE ADD
            // takes none. Example: if USERTABLE has every column except Aktif, SQL Server receives
            // ALTER TABLE dbo.[USERTABLE] ADD [Aktif] BIT NULL, and MySQL receives ALTER TABLE
            // `USERTABLE` ADD COLUMN `Aktif` TINYINT(1) NULL.
            if (existing.Count == 0)
                await ExecuteAsync(connection, $"CREATE TABLE {TableName(table, provider)} ({string.Join(", ",
                    columns.Select(c => Quote(c.Name, provider) + " " + ColumnType(c.Type, provider)))})");
            else
                foreach (var (name, type) in columns.Where(c => !existing.Contains(c.Name)))
                    await ExecuteAsync(connection, $"ALTER TABLE {TableName(table, provider)} ADD {(provider == KestakipDbProvider.MSSQL ? "" : "COLUMN ")}{Quote(name, provider)} {ColumnType(type, provider)}");
        }

        // The procedure text is T-SQL, so it is sent only to SQL Server. Its object_id guard means
        // it is created once; a procedure that already exists keeps its current body.
        if (provider == KestakipDbProvider.MSSQL)
            await ExecuteAsync(connection, CopyCaseProcedure);

        // Runs last because it needs USERTABLE, which the loop above has just created or
        // completed.
        await EnsureFirstUserAsync(connection, provider);
    }

    // With no user nobody can log in: an empty USERTABLE gets the user "admin" (password "admin"),
    // active and with every permission. The password is changed on the users page.
    private static async Task EnsureFirstUserAsync(DbConnection connection, KestakipDbProvider provider)
    {
        var users = TableName("USERTABLE", provider);
        await using var count = connection.CreateCommand();
        count.CommandText = $"SELECT COUNT(*) FROM {users}";
        // Any row at all counts, including an inactive user, so the default user is inserted only
        // into a completely empty table.
        if (Convert.ToInt32(await count.ExecuteScalarAsync()) > 0) return;

        await using var insert = connection.CreateCommand();
        var names = new[] { "UsersName", "UserPassword", "YetkiDosyIslemleri", "YetkiHesaplamaIslemleri", "YetkiTanimlamaIslemleri", "Yetki4", "Yetki5", "Aktif" };
        // Each column is paired with a parameter of the same name, for example [Aktif] with
        // @Aktif, so the column list and the value list stay in step.
        insert.CommandText = $"INSERT INTO {users} ({string.Join(", ", names.Select(n => Quote(n, provider)))}) VALUES ({string.Join(", ", names.Select(n => "@" + n))})";
        foreach (var name in names)
            AddParameter(insert, "@" + name, name.StartsWith("User") ? "admin" : true);
        await insert.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Returns the column names of the table in the current database (MySQL), the current schema
    /// (PostgreSQL) or dbo (SQL Server). An empty set is how the caller detects that the table does
    /// not exist.
    /// </summary>
    private static async Task<HashSet<string>> ExistingColumnsAsync(DbConnection connection, string table, KestakipDbProvider provider)
    {
        await using var command = connection.CreateCommand();
        var schema = provider switch
        {
            KestakipDbProvider.MySQL => "DATABASE()",
            KestakipDbProvider.PostgreSQL => "current_schema()",
            _ => "'dbo'",
        };
        // The schema part is a fixed SQL expression chosen above, while the table name goes in as
        // the @table parameter.
        command.CommandText = $"SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = {schema} AND TABLE_NAME = @table";
        AddParameter(command, "@table", table);
        // Case-insensitive, so a column listed as "Yil" but stored as "YIL" is not added a second
        // time.
        var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
            columns.Add(reader.GetString(0));
        return columns;
    }

    /// <summary>
    /// Only SQL Server gets a schema prefix. USERTABLE becomes dbo.[USERTABLE] there, `USERTABLE`
    /// on MySQL and "USERTABLE" on PostgreSQL.
    /// </summary>
    private static string TableName(string table, KestakipDbProvider provider)
        => provider == KestakipDbProvider.MSSQL ? "dbo." + Quote(table, provider) : Quote(table, provider);

    /// <summary>
    /// Names are wrapped as they stand, with no doubling of quote characters. Every caller in this
    /// class passes a fixed name taken from this file.
    /// </summary>
    private static string Quote(string name, KestakipDbProvider provider) => provider switch
    {
        KestakipDbProvider.MySQL => $"`{name}`",
        KestakipDbProvider.PostgreSQL => $"\"{name}\"",
        _ => $"[{name}]",
    };

    /// <summary>
    /// Every column except id is nullable. Example: text:200 gives NVARCHAR(200) NULL on SQL Server
    /// and VARCHAR(200) NULL on MySQL and PostgreSQL; text:max gives NVARCHAR(max) NULL, LONGTEXT
    /// NULL and TEXT NULL respectively.
    /// </summary>
    private static string ColumnType(string type, KestakipDbProvider provider)
    {
        // Takes the part after "text:", for example "100" from "text:100", and is null for any
        // other code. The text arms are tried only after every named code, so the named codes
        // never read it.
        var length = type.StartsWith("text:") ? type[5..] : null;
        // Arms are tried from top to bottom, so each provider-specific arm must stay above the
        // catch-all arm for the same code; that catch-all covers SQL Server.
        return (type, provider) switch
        {
            ("id", KestakipDbProvider.MySQL) => "INT AUTO_INCREMENT PRIMARY KEY",
            ("id", KestakipDbProvider.PostgreSQL) => "INTEGER GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY",
            ("id", _) => "INT IDENTITY(1,1) NOT NULL PRIMARY KEY",
            ("int", _) => "INT NULL",
            ("bit", KestakipDbProvider.MySQL) => "TINYINT(1) NULL",
            ("bit", KestakipDbProvider.PostgreSQL) => "BOOLEAN NULL",
            ("bit", _) => "BIT NULL",
            ("money", _) => "DECIMAL(18,2) NULL",
            ("date", KestakipDbProvider.PostgreSQL) => "TIMESTAMP NULL",
            ("date", _) => "DATETIME NULL",
            ("now", KestakipDbProvider.PostgreSQL) => "TIMESTAMP NULL DEFAULT CURRENT_TIMESTAMP",
            ("now", KestakipDbProvider.MySQL) => "DATETIME NULL DEFAULT CURRENT_TIMESTAMP",
            ("now", _) => "DATETIME NULL DEFAULT GETDATE()",
            ("guid", KestakipDbProvider.MySQL) => "CHAR(36) NULL",
            ("guid", KestakipDbProvider.PostgreSQL) => "UUID NULL",
            ("guid", _) => "UNIQUEIDENTIFIER NULL",
            (_, KestakipDbProvider.MySQL) => length == "max" ? "LONGTEXT NULL" : $"VARCHAR({length}) NULL",
            (_, KestakipDbProvider.PostgreSQL) => length == "max" ? "TEXT NULL" : $"VARCHAR({length}) NULL",
            _ => $"NVARCHAR({length}) NULL",
        };
    }

    private static void AddParameter(DbCommand command, string name, object value)
    {
        var parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        command.Parameters.Add(parameter);
    }
}
