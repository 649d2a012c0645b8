/*
 * Holds single-purpose reads and writes for case records, attached documents, deduction rules,
 * deduction types and the ERP comparison report, built on the shared QueryAsync, ExecuteAsync and
 * ExecuteScalarIntAsync helpers. Readers of a table or view that may be absent check object_id
 * first and return an empty, typed result instead. The save methods insert when the ID is null or
 * not positive and update otherwise.
 */
using System.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Data;

public sealed partial class KestakipDataService
{
    /// <summary>
    /// Returns all columns of at most one case, and an unknown ID gives an empty table.
    /// </summary>
    public Task<DataTable> GetDeductionCaseAsync(int id) => QueryAsync("select top 1 * from dbo.ATA_T_ICRADOSYA_KESTAKIP where ID = @id", new Dictionary<string, object?> { ["@id"] = id });
    /// <summary>
    /// The inner select renames [DosyaAdı] to DosyaAdi so the outer filter and callers use an ASCII
    /// name; documents come newest first by Tarih, with ID breaking ties.
    /// </summary>
    public Task<DataTable> GetCaseDocumentsAsync(int caseId, int type) => QueryAsync("""
select ID, Tarih, DosyaAdi, DosyaYolu, Tutar, Aciklama, PuantajYansit, UniqKey
from (
    select ID, Tarih, [DosyaAdı] as DosyaAdi, DosyaYolu, Tutar, Aciklama, PuantajYansit, UniqKey, IcraDosya_ID, Tip
    from dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP
) documents
where IcraDosya_ID = @caseId and Tip = @type
order by Tarih desc, ID desc
""", new Dictionary<string, object?> { ["@caseId"] = caseId, ["@type"] = type });

    public Task<DataTable> GetDeductionRulesAsync(int caseId) => QueryAsync("""
if object_id(N'dbo.ATA_T_KESINTIORANTANIM_KESTAKIP', N'U') is null
begin
    select top 0
        cast(null as int) as ID, cast(null as bit) as Secim,
        cast(null as nvarchar(50)) as KazancTip, cast(null as nvarchar(20)) as TutarOran,
        cast(null as decimal(18,2)) as Deger, cast(null as nvarchar(50)) as KesintiTip,
        cast(null as int) as IcraDosya_ID
end
else
begin
    select ID, Secim, KazancTip, TutarOran, Deger, KesintiTip, IcraDosya_ID
    from dbo.ATA_T_KESINTIORANTANIM_KESTAKIP
    where IcraDosya_ID = @caseId
    order by ID
end
""", new Dictionary<string, object?> { ["@caseId"] = caseId });

    /// <summary>
    /// A null uniqueKey gets a fresh Guid here and a null date is sent as DBNull; the new document
    /// ID comes back from scope_identity.
    /// </summary>
    public async Task<int> SaveCaseDocumentAsync(int caseId, int type, DateTime? date, string fileName, string filePath, decimal amount, string description, bool reflectToPayroll, Guid? uniqueKey = null)
        => await ExecuteScalarIntAsync("""
insert into dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP
    (PuantajYansit, IcraDosya_ID, Tarih, [DosyaAdı], DosyaYolu, Aciklama, Tip, Tutar, UniqKey)
values
    (@reflectToPayroll, @caseId, @date, @fileName, @filePath, @description, @type, @amount, @uniqueKey);
select cast(scope_identity() as int);
""", new Dictionary<string, object?> { ["@caseId"] = caseId, ["@type"] = type, ["@date"] = date, ["@fileName"] = fileName, ["@filePath"] = filePath, ["@amount"] = amount, ["@description"] = description, ["@reflectToPayroll"] = reflectToPayroll, ["@uniqueKey"] = uniqueKey ?? Guid.NewGuid() });

    public Task DeleteCaseDocumentAsync(Guid uniqueKey)
        => ExecuteAsync("""
declare @documentId int;
select @documentId = ID from dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP where UniqKey = @uniqueKey;
delete from dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP where UniqKey = @uniqueKey;
if object_id(N'dbo.ATA_T_RESIMLER_KESTAKIP', N'U') is not null
    delete from dbo.ATA_T_RESIMLER_KESTAKIP where DosyaEkbelge_ID = @documentId;
""", new Dictionary<string, object?> { ["@uniqueKey"] = uniqueKey });

    /// <summary>
    /// On update the passed ID is returned whether or not any row matched it.
    /// </summary>
    public async Task<int> SaveDeductionTypeAsync(int? id, string name)
    {
        if (!id.HasValue || id.Value <= 0)
            return await ExecuteScalarIntAsync("insert into dbo.ATA_T_KESINTITIP_KESTAKIP (KesintiTip) values (@name);\nselect cast(scope_identity() as int);", new Dictionary<string, object?> { ["@name"] = name });
        await ExecuteAsync("update dbo.ATA_T_KESINTITIP_KESTAKIP set KesintiTip = @name where ID = @id", new Dictionary<string, object?> { ["@id"] = id, ["@name"] = name });
        return id.Value;
    }

    /// <summary>
    /// A blank TutarOran or KesintiTip and a null Deger are stored as NULL. caseId is used only by
    /// the insert; the update leaves IcraDosya_ID as stored.
    /// </summary>
    public async Task SaveDeductionRuleAsync(int? id, int caseId, string kazancTip, string tutarOran, decimal? deger, string kesintiTip)
    {
        if (!id.HasValue || id.Value <= 0)
            await ExecuteAsync("""
insert into dbo.ATA_T_KESINTIORANTANIM_KESTAKIP
    (IcraDosya_ID, KazancTip, TutarOran, Deger, KesintiTip)
values
    (@caseId, @kazancTip, @tutarOran, @deger, @kesintiTip)
""", new Dictionary<string, object?> { ["@caseId"] = caseId, ["@kazancTip"] = kazancTip, ["@tutarOran"] = string.IsNullOrWhiteSpace(tutarOran) ? DBNull.Value : tutarOran, ["@deger"] = deger ?? (object)DBNull.Value, ["@kesintiTip"] = string.IsNullOrWhiteSpace(kesintiTip) ? DBNull.Value : kesintiTip });
        else
            await ExecuteAsync("""
update dbo.ATA_T_KESINTIORANTANIM_KESTAKIP
set KazancTip  = @kazancTip,
    TutarOran  = @tutarOran,
    Deger      = @deger,
    KesintiTip = @kesintiTip
where ID = @id
""", new Dictionary<string, object?> { ["@id"] = id.Value, ["@kazancTip"] = kazancTip, ["@tutarOran"] = string.IsNullOrWhiteSpace(tutarOran) ? DBNull.Value : tutarOran, ["@deger"] = deger ?? (object)DBNull.Value, ["@kesintiTip"] = string.IsNullOrWhiteSpace(kesintiTip) ? DBNull.Value : kesintiTip });
    }

    /// <summary>
    /// If the view is absent, an empty result with the report's seven columns is returned;
    /// otherwise rows of the period are matched after int casts and sorted by SICILNO.
    /// </summary>
    public Task<DataTable> GetErpComparisonReportAsync(string yil, string ay)
        => QueryAsync("""
if object_id(N'dbo.ATA_W_KESINTIKONTROL_RAPOR', N'V') is not null
begin
    select * from dbo.ATA_W_KESINTIKONTROL_RAPOR
    where try_cast(AY  as int) = try_cast(@ay  as int)
      and try_cast(YIL as int) = try_cast(@yil as int)
    order by SICILNO
end
else
begin
    select top 0
        cast(null as nvarchar(50)) as SICILNO,
        cast(null as nvarchar(50)) as ISYERI,
        cast(null as nvarchar(50)) as AY,
        cast(null as nvarchar(50)) as YIL,
        cast(null as decimal(18,2)) as KESTAKIP_TUTAR,
        cast(null as decimal(18,2)) as NETSIS_TUTAR,
        cast(null as decimal(18,2)) as FARK
end
""", new Dictionary<string, object?> { ["@yil"] = yil, ["@ay"] = ay });

}
