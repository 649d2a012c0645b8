/*
 * Reads and writes the deduction-case tables behind case lists, case summaries, period accruals,
 * payment exports and sync history, mostly as raw SQL run through QueryAsync, ExecuteAsync and
 * ExecuteScalarIntAsync, with personnel lists fetched through the ERP connector. Several readers
 * enrich their table in memory after the query. BuildPersonelMapAsync maps TC to a trimmed "ADI
 * SOYADI", BuildSicilMapAsync maps MERNISNO to SICILNO for one year and month, and new string
 * columns are added and filled per row. The accrual writers link by keys: CreateAccrualPeriodAsync
 * returns a period ID that the document and header inserts store, the header ID feeds
 * InsertAccrualDetailAsync, and DeleteAccrualPeriodAsync removes those rows child-first. Each
 * money term is null-coalesced to zero before a remaining or total amount is computed, so a
 * missing amount does not make the derived value NULL.
 */
using System.Data;
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Desktop.Data;

public sealed partial class KestakipDataService
{
    /// <summary>
    /// Passes straight through to the ERP connector, so unlike the SQL-backed readers here it does
    /// not run the compatibility schema batch first.
    /// </summary>
    public Task<DataTable> GetKykTanimAsync()
        => _erp.GetKykTanimAsync();

    /// <summary>
    /// Aktif is a constant true in the select rather than a stored column, so each type is reported
    /// as active; rows sort by the type name.
    /// </summary>
    public Task<DataTable> GetDeductionTypesAsync()
        => QueryAsync("""
        select ID, KesintiTip, cast(1 as bit) as Aktif
        from dbo.ATA_T_KESINTITIP_KESTAKIP
        order by KesintiTip
        """);

    /// <summary>
    /// Sehir, Telefon, EPosta and KontaktKisi are the columns EnsureCompatibilitySchemaAsync adds
    /// when missing, which lets this select run against an older table; Aktif is again a constant
    /// true.
    /// </summary>
    public Task<DataTable> GetEnforcementOfficesAsync()
        => QueryAsync("""
        select ID, IcraDai, Sehir, Telefon, EPosta, KontaktKisi, cast(1 as bit) as Aktif
        from dbo.ATA_T_ICRADAIRESI_KESTAKIP
        order by IcraDai
        """);


    public Task<DataTable> GetEnforcementOfficeBanksAsync(int? officeId = null)
        => QueryAsync("""
        select bank.ID, bank.IcraDai_ID, office.IcraDai as IcraDairesi, bank.UNVAN, bank.IBAN, bank.HESAPNO,
               cast(1 as bit) as Aktif
        from dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP bank
        left join dbo.ATA_T_ICRADAIRESI_KESTAKIP office on office.ID = bank.IcraDai_ID
        where (@officeId is null or bank.IcraDai_ID = @officeId)
        order by office.IcraDai, bank.UNVAN
        """, new Dictionary<string, object?> { ["@officeId"] = officeId });

    public Task<DataTable> GetEmployeesAsync()
        => _erp.GetPersonelListesiAsync();

    /// <summary>
    /// Lists all cases newest first by KayTarihi, with ID breaking ties, and a null Durum counts as
    /// active. AdSoyad takes the most recent HESAPBASLIK AdSoyad by CreateDate whose SicilNo equals
    /// the case TC, falling back to the TC itself. KalanTutar treats each missing amount as zero:
    /// BorcTutar 1000, Ektutar null and OdenenTutar 250 give 750, while the BorcTutar, EkTutar and
    /// OdenenTutar columns themselves keep their NULLs.
    /// </summary>
    public async Task<DataTable> GetDeductionCasesAsync()
        => await QueryAsync("""
        select
            cases.ID,
            cases.TC,
            cast(isnull(cases.Durum, 1) as bit) as Aktif,
            isnull(
                (select top 1 hb.AdSoyad
                 from dbo.ATA_T_HESAPBASLIK_KESTAKIP hb
                 where hb.SicilNo = cases.TC
                 order by hb.CreateDate desc),
                cases.TC
            ) as AdSoyad,
            cases.DosyaNo,
            types.KesintiTip,
            offices.IcraDai,
            cases.Oncelik,
            cast(cases.BorcTutar   as decimal(18,2)) as BorcTutar,
            cast(cases.Ektutar     as decimal(18,2)) as EkTutar,
            cast(cases.OdenenTutar as decimal(18,2)) as OdenenTutar,
            cast((isnull(cases.BorcTutar, 0) + isnull(cases.Ektutar, 0)
                  - isnull(cases.OdenenTutar, 0)) as decimal(18,2)) as KalanTutar

        from dbo.ATA_T_ICRADOSYA_KESTAKIP cases
        left join dbo.ATA_T_KESINTITIP_KESTAKIP  types   on types.ID   = cases.KesintiTip_ID
        left join dbo.ATA_T_ICRADAIRESI_KESTAKIP offices on offices.ID = cases.IcraDairesi_ID
        order by cases.KayTarihi desc, cases.ID desc
        """);

    /// <summary>
    /// Returns cases of any Durum ordered by case Oncelik, then adds ADI and SOYADI from the ERP
    /// personnel map; with includeAllEmployees, personnel with no case are appended as extra rows.
    /// </summary>
    public async Task<DataTable> GetPersonnelTrackingCasesAsync(bool includeAllEmployees)
    {
        var cases = await QueryAsync("""
        select
            cases.ID,
            cases.TC,
            cases.Alacakli,
            cases.Tarih,
            cases.DosyaNo,
            cases.Oncelik,
            cast(cases.BorcTutar as decimal(18,2)) as BorcTutar,
            cast(cases.Ektutar as decimal(18,2)) as EkTutar,
            cast((isnull(cases.BorcTutar, 0) + isnull(cases.Ektutar, 0)) as decimal(18,2)) as ToplamTutar,
            cast(cases.OdenenTutar as decimal(18,2)) as OdenenTutar,
            cast((isnull(cases.BorcTutar, 0) + isnull(cases.Ektutar, 0) - isnull(cases.OdenenTutar, 0)) as decimal(18,2)) as KalanTutar,
            cases.DosyaNot,
            cases.Durum,
            cases.Yil,
            cases.Ay,
            cases.KayTarihi,
            offices.IcraDai,
            banks.UNVAN,
            banks.IBAN,
            banks.HESAPNO,
            types.KesintiTip
        from dbo.ATA_T_ICRADOSYA_KESTAKIP cases
        left join dbo.ATA_T_ICRADAIRESI_KESTAKIP offices on offices.ID = cases.IcraDairesi_ID
        left join dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP banks on banks.ID = cases.IcraDairesiBanka_ID
        left join dbo.ATA_T_KESINTITIP_KESTAKIP types on types.ID = cases.KesintiTip_ID
        order by cases.Oncelik
        """);

        var personelMap = await BuildPersonelMapAsync();

        // The two columns are added after Load, so they start as DBNull, and cases whose TC is not
        // in the personnel map keep them empty.
        cases.Columns.Add("ADI",    typeof(string));
        cases.Columns.Add("SOYADI", typeof(string));
        foreach (DataRow row in cases.Rows)
        {
            var tc = row["TC"]?.ToString() ?? string.Empty;
            if (personelMap.TryGetValue(tc, out var fullName))
            {
                // Split with a count of 2 keeps everything after the first space as SOYADI: a
                // mapped name "A B C" gives ADI "A" and SOYADI "B C", and a single word leaves
                // SOYADI empty.
                var parts = fullName.Split(' ', 2);
                row["ADI"]    = parts.Length > 0 ? parts[0] : fullName;
                row["SOYADI"] = parts.Length > 1 ? parts[1] : string.Empty;
            }
        }

        if (includeAllEmployees)
        {
            // Employees with no case follow as rows of their own, with only TC, ADI and SOYADI;
            // the columns read with the schema are loosened so those rows can leave the rest empty.
            var withCases = cases.Rows.Cast<DataRow>().Select(r => r["TC"]?.ToString() ?? string.Empty).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn column in cases.Columns) { column.AllowDBNull = true; column.AutoIncrement = false; column.ReadOnly = false; }
            foreach (var (tc, fullName) in personelMap.Where(p => !withCases.Contains(p.Key)))
            {
                var parts = fullName.Split(' ', 2);
                var row = cases.NewRow();
                row["TC"]     = tc;
                row["ADI"]    = parts[0];
                row["SOYADI"] = parts.Length > 1 ? parts[1] : string.Empty;
                // These rows are added after all case rows, so they follow the Oncelik ordering
                // and carry DBNull in every case column.
                cases.Rows.Add(row);
            }
        }

        return cases;
    }

    /// <summary>
    /// Takes the period as year and month separated by a dash: the text before the dash becomes the
    /// year and the text after it the month. With no dash the whole text is the year, and the month
    /// falls back to the current month, zero-padded.
    /// </summary>
    public async Task<DataTable> GetAccrualCalculationPreviewAsync(string period)
    {
        var parts = period.Split('-');
        var year  = parts.Length > 0 ? parts[0] : DateTime.Today.Year.ToString();
        var month = parts.Length > 1 ? parts[1] : DateTime.Today.Month.ToString("00");

        // Only active cases (Durum 1 or null) are read, grouped per person by TC and then by
        // Oncelik and DosyaNo. ToplamTutar is a fixed zero in each row, and Kalan uses the same
        // null-as-zero arithmetic as the case list.
        var cases = await QueryAsync("""
        select
            cases.TC,
            cases.DosyaNo,
            types.KesintiTip as DosyaTip,
            cases.Oncelik as Sira,
            cast((isnull(cases.BorcTutar, 0) + isnull(cases.Ektutar, 0)) as decimal(18,2)) as ToplamDosyaTutari,
            cast(isnull(cases.OdenenTutar, 0) as decimal(18,2)) as ToplamOdenen,
            cast((isnull(cases.BorcTutar, 0) + isnull(cases.Ektutar, 0) - isnull(cases.OdenenTutar, 0)) as decimal(18,2)) as Kalan,
            cast(0 as decimal(18,2)) as ToplamTutar
        from dbo.ATA_T_ICRADOSYA_KESTAKIP cases
        left join dbo.ATA_T_KESINTITIP_KESTAKIP types on types.ID = cases.KesintiTip_ID
        where isnull(cases.Durum, 1) = 1
        order by cases.TC, cases.Oncelik, cases.DosyaNo
        """);

        // MERNISNO → AD+SOYAD from ERP personnel list
        var personelMap = await BuildPersonelMapAsync();

        // MERNISNO → SICILNO from ATA_T_HESAPDONEMHAKEDIS_KESTAKIP for the selected period
        var sicilMap = await BuildSicilMapAsync(year, month);

        // AdSoyad falls back to the TC when the personnel map has no entry, and SicilNo falls back
        // to an empty string when no HAKEDIS row of the period carries that TC as MERNISNO.
        cases.Columns.Add("AdSoyad",  typeof(string));
        cases.Columns.Add("SicilNo",  typeof(string));
        foreach (DataRow row in cases.Rows)
        {
            var tc = row["TC"]?.ToString() ?? string.Empty;
            row["AdSoyad"] = personelMap.TryGetValue(tc, out var name) ? name : tc;
            row["SicilNo"] = sicilMap.TryGetValue(tc, out var sicil) ? sicil : string.Empty;
        }

        return cases;
    }

    /// <summary>
    /// Maps TC to "ADI SOYADI" from the connector's personnel table, case-insensitively. DBNull
    /// cells become empty strings through ToString, rows with a blank TC are skipped, a later row
    /// with the same TC overwrites an earlier one, and Trim removes the gap when one name part is
    /// empty. The table must have TC, ADI and SOYADI columns, since DataRow's string indexer throws
    /// for an unknown column name.
    /// </summary>
    internal async Task<Dictionary<string, string>> BuildPersonelMapAsync()
    {
        var personel = await _erp.GetPersonelListesiAsync();
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (DataRow row in personel.Rows)
        {
            var tc      = row["TC"]?.ToString() ?? string.Empty;
            var adi     = row["ADI"]?.ToString() ?? string.Empty;
            var soyadi  = row["SOYADI"]?.ToString() ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(tc))
                map[tc] = $"{adi} {soyadi}".Trim();
        }
        return map;
    }

    /// <summary>
    /// Year and month are compared after try_cast to int on both sides, so "5" and "05" match, and
    /// non-numeric text matches nothing and yields an empty map. A MERNISNO appearing more than
    /// once keeps whichever row the loop reads last, and the select has no order.
    /// </summary>
    private async Task<Dictionary<string, string>> BuildSicilMapAsync(string yil, string ay)
    {
        var table = await QueryAsync("""
        select MERNISNO, SICILNO
        from dbo.ATA_T_HESAPDONEMHAKEDIS_KESTAKIP
        where try_cast(YIL as int) = try_cast(@yil as int)
          and try_cast(AY  as int) = try_cast(@ay  as int)
        """,
        new Dictionary<string, object?> { ["@yil"] = yil, ["@ay"] = ay });
        var map   = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (DataRow row in table.Rows)
        {
            var mernis = row["MERNISNO"]?.ToString() ?? string.Empty;
            var sicil  = row["SICILNO"]?.ToString() ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(mernis))
                map[mernis] = sicil;
        }
        return map;
    }

    /// <summary>
    /// Returns one row for an existing case ID and no rows for an unknown one. The join to
    /// documents repeats the case once per attached document; the grouping folds these back while
    /// the sums count them per Tip, so two Tip 3 documents of 100 and 50 give OdemeDekontAdedi 2
    /// and OdemeDekontTutari 150. A case with no documents gets one all-NULL document row, which
    /// the case expressions turn into zeros.
    /// </summary>
    public Task<DataTable> GetDeductionCaseSummaryAsync(int caseId)
        => QueryAsync("""
        select
            cases.ID,
            cases.TC,
            cases.DosyaNo,
            cases.Alacakli,
            cases.DosyaNot,
            types.KesintiTip,
            offices.IcraDai,
            banks.UNVAN  as Banka,
            banks.IBAN,
            banks.HESAPNO,
            cast(isnull(cases.BorcTutar,  0) as decimal(18,2)) as BorcTutar,
            cast(isnull(cases.Ektutar,    0) as decimal(18,2)) as EkTutar,
            cast(isnull(cases.OdenenTutar,0) as decimal(18,2)) as OdenenTutar,
            cast((isnull(cases.BorcTutar,0) + isnull(cases.Ektutar,0))
                 as decimal(18,2)) as ToplamTutar,
            cast((isnull(cases.BorcTutar,0) + isnull(cases.Ektutar,0)
                  - isnull(cases.OdenenTutar,0)) as decimal(18,2)) as KalanTutar,
            sum(case when documents.Tip = 1 then 1 else 0 end) as GelenEvrakAdedi,
            sum(case when documents.Tip = 2 then 1 else 0 end) as GidenEvrakAdedi,
            sum(case when documents.Tip = 3 then 1 else 0 end) as OdemeDekontAdedi,
            cast(sum(case when documents.Tip = 3
                     then isnull(documents.Tutar, 0) else 0 end)
                 as decimal(18,2)) as OdemeDekontTutari
        from dbo.ATA_T_ICRADOSYA_KESTAKIP cases
        left join dbo.ATA_T_KESINTITIP_KESTAKIP          types     on types.ID     = cases.KesintiTip_ID
        left join dbo.ATA_T_ICRADAIRESI_KESTAKIP         offices   on offices.ID   = cases.IcraDairesi_ID
        left join dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP    banks     on banks.ID     = cases.IcraDairesiBanka_ID
        left join dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP   documents on documents.IcraDosya_ID = cases.ID
        where cases.ID = @caseId
        group by
            cases.ID, cases.TC, cases.DosyaNo, cases.Alacakli, cases.DosyaNot,
            types.KesintiTip, offices.IcraDai, banks.UNVAN, banks.IBAN, banks.HESAPNO,
            cases.BorcTutar, cases.Ektutar, cases.OdenenTutar
        """, new Dictionary<string, object?> { ["@caseId"] = caseId });

    /// <summary>
    /// The copying itself is done by the stored procedure, and the row count that ExecuteAsync
    /// returns is dropped here.
    /// </summary>
    public Task CopyDeductionCaseAsync(string oldFileNo, string newFileNo)
        => ExecuteAsync("exec dbo.ATA_P_KESINTI_DOSYA_VIRMAN_KOPYALA @oldFileNo, @newFileNo",
            new Dictionary<string, object?> { ["@oldFileNo"] = oldFileNo, ["@newFileNo"] = newFileNo });

    /// <summary>
    /// When the period-closing table does not exist, an empty result with the same four columns is
    /// returned so callers see one shape. Otherwise Toplam for each period sums Tutar of Tip 3
    /// documents whose Tarih falls in that period's Yıl and Ay, matched by date rather than by
    /// DonemKapatma_ID; a period with no such documents shows 0.
    /// </summary>
    public Task<DataTable> GetAccrualHistoryAsync()
        => QueryAsync("""
        if object_id(N'dbo.ATA_T_HESAPDONEMKAPATMA_KESTAKIP', N'U') is null
        begin
            select top 0
                cast(null as int) as ID,
                cast(null as nvarchar(50)) as Yil,
                cast(null as nvarchar(50)) as Ay,
                cast(null as decimal(18,2)) as Toplam
        end
        else
        begin
            select
                DNM.ID,
                DNM.[Yıl] as Yil,
                DNM.Ay,
                cast((
                    select isnull(sum(dtay.Tutar), 0)
                    from dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP dtay
                    where month(dtay.Tarih) = try_cast(DNM.Ay as int)
                      and year(dtay.Tarih)  = try_cast(DNM.[Yıl] as int)
                      and dtay.Tip = 3
                ) as decimal(18,2)) as Toplam
            from dbo.ATA_T_HESAPDONEMKAPATMA_KESTAKIP DNM
            order by DNM.ID desc
        end
        """);

    /// <summary>
    /// Returns the newest run first by StartedAt, with ID breaking ties;
    /// EnsureCompatibilitySchemaAsync creates the table on the same connection before this select
    /// runs.
    /// </summary>
    public Task<DataTable> GetSyncHistoryAsync()
        => QueryAsync("""
        select ID, TriggeredBy, StartedAt, FinishedAt, Status, Message, AffectedCount
        from dbo.ATA_T_SYNC_HISTORY_JALRARIA
        order by StartedAt desc, ID desc
        """);

    /// <summary>
    /// Inserts one run record and returns its new ID from scope_identity in the same batch; a null
    /// message is sent as DBNull by AddParameters.
    /// </summary>
    public async Task<int> SaveSyncHistoryAsync(
        string triggeredBy,
        DateTime startedAt,
        DateTime finishedAt,
        string status,
        string? message,
        int affectedCount)
        => await ExecuteScalarIntAsync("""
        insert into dbo.ATA_T_SYNC_HISTORY_JALRARIA
            (TriggeredBy, StartedAt, FinishedAt, Status, Message, AffectedCount)
        values
            (@triggeredBy, @startedAt, @finishedAt, @status, @message, @affectedCount);
        select cast(scope_identity() as int);
        """,
        new Dictionary<string, object?>
        {
            ["@triggeredBy"] = triggeredBy,
            ["@startedAt"] = startedAt,
            ["@finishedAt"] = finishedAt,
            ["@status"] = status,
            ["@message"] = message,
            ["@affectedCount"] = affectedCount
        });

    /// <summary>
    /// Deletes child rows before their parents. Documents and headers are found by the period ID,
    /// and movement rows through their header, so the movement delete must run before the header
    /// delete because its subquery looks the headers up. HAKEDIS rows are removed by year and month
    /// instead, compared as ints, and the period row goes last.
    /// </summary>
    public Task DeleteAccrualPeriodAsync(int periodId, string year, string month)
        => ExecuteAsync("""
        delete from dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP
        where DonemKapatma_ID = @periodId;

        delete from dbo.ATA_T_HESAPHAREKET_KESTAKIP
        where Baslik_ID in
        (
            select ID from dbo.ATA_T_HESAPBASLIK_KESTAKIP
            where DONEMKAPATMA_ID = @periodId
        );

        delete from dbo.ATA_T_HESAPBASLIK_KESTAKIP
        where DONEMKAPATMA_ID = @periodId;

        delete from dbo.ATA_T_HESAPDONEMHAKEDIS_KESTAKIP
        where try_cast(AY as int)  = try_cast(@month as int)
          and try_cast(YIL as int) = try_cast(@year as int);

        delete from dbo.ATA_T_HESAPDONEMKAPATMA_KESTAKIP
        where ID = @periodId;
        """, new Dictionary<string, object?> { ["@periodId"] = periodId, ["@year"] = year, ["@month"] = month });

    /// <summary>
    /// Clears the HAKEDIS rows of one year and month with the same int comparison
    /// BuildSicilMapAsync uses, so the read and the delete address the same rows.
    /// </summary>
    public Task DeleteHakedisVerileriAsync(string yil, string ay)
        => ExecuteAsync("""
        delete from dbo.ATA_T_HESAPDONEMHAKEDIS_KESTAKIP
        where try_cast(YIL as int) = try_cast(@yil as int)
          and try_cast(AY  as int) = try_cast(@ay  as int)
        """,
        new Dictionary<string, object?> { ["@yil"] = yil, ["@ay"] = ay });

    /// <summary>
    /// Each TC with at least one active case (Durum 1 or null) appears once.
    /// </summary>
    public Task<DataTable> GetActiveCaseTcListAsync()
        => QueryAsync("""
        select distinct TC
        from dbo.ATA_T_ICRADOSYA_KESTAKIP
        where isnull(Durum, 1) = 1
        """);

    /// <summary>
    /// The interpolation inserts only the literal 1 or 0 chosen by onlyPriority, while tc stays a
    /// parameter. With true it returns cases whose type has Oncelik 1. With false it returns cases
    /// whose type has Oncelik 0, no Oncelik or no type row, since isnull maps those to 0. Types
    /// with any other Oncelik appear in neither list, and amounts come back as decimal(28,8) with
    /// nulls as zero.
    /// </summary>
    public Task<DataTable> GetActiveCasesByTcAsync(string tc, bool onlyPriority)
        => QueryAsync($"""
        select
            cases.ID,
            cases.TC,
            cases.DosyaNo,
            cases.KesintiTip_ID,
            cases.Oncelik,
            cast(isnull(cases.BorcTutar, 0) as decimal(28,8)) as BorcTutar,
            cast(isnull(cases.Ektutar, 0) as decimal(28,8)) as EkTutar,
            cast(isnull(cases.OdenenTutar, 0) as decimal(28,8)) as OdenenTutar,
            cast(isnull(cases.SabitKesintiTutar, 0) as decimal(28,8)) as SabitKesintiTutar,
            cast(isnull(cases.SabitKesinti, 0) as bit) as SabitKesinti,
            types.Oncelik as TipOncelik,
            types.KesintiTip
        from dbo.ATA_T_ICRADOSYA_KESTAKIP cases
        left join dbo.ATA_T_KESINTITIP_KESTAKIP types on types.ID = cases.KesintiTip_ID
        where cases.TC = @tc
          and isnull(cases.Durum, 1) = 1
          and isnull(types.Oncelik, 0) = {(onlyPriority ? "1" : "0")}
        order by cases.Oncelik
        """, new Dictionary<string, object?> { ["@tc"] = tc });

    /// <summary>
    /// Rows missing any of KazancTip, TutarOran, Deger or KesintiTip are left out, so a rule saved
    /// by SaveDeductionRuleAsync with a blank TutarOran or KesintiTip, or with no Deger, does not
    /// reach this list.
    /// </summary>
    public Task<DataTable> GetDeductionRulesByDosyaNoAsync(string dosyaNo)
        => QueryAsync("""
        select KazancTip, TutarOran, Deger, KesintiTip
        from dbo.ATA_T_KESINTIORANTANIM_KESTAKIP
        where DosyaNo = @dosyaNo
          and TutarOran is not null
          and KazancTip is not null
          and Deger is not null
          and KesintiTip is not null
        """, new Dictionary<string, object?> { ["@dosyaNo"] = dosyaNo });

    /// <summary>
    /// The aggregate without grouping returns exactly one row: the sum of the case's Tip 3
    /// documents, or 0 when there are none.
    /// </summary>
    public Task<DataTable> GetOdenenTutarByDosyaAsync(string dosyaId)
        => QueryAsync("""
        select isnull(sum(Tutar), 0) as Tutar
        from ATA_T_ICRADOSYAEKBELGE_KESTAKIP
        where Tip = 3
          and IcraDosya_ID = @dosyaId
        """, new Dictionary<string, object?> { ["@dosyaId"] = dosyaId });

    /// <summary>
    /// Inserts the period and returns its identity, which the document and header inserts store as
    /// DonemKapatma_ID and DeleteAccrualPeriodAsync later deletes by.
    /// </summary>
    public async Task<int> CreateAccrualPeriodAsync(string yil, string ay)
    {
        return await ExecuteScalarIntAsync("""
        insert into dbo.ATA_T_HESAPDONEMKAPATMA_KESTAKIP ([Yıl], Ay)
        values (@yil, @ay);
        select cast(scope_identity() as int);
        """,
        new Dictionary<string, object?> { ["@yil"] = yil, ["@ay"] = ay });
    }

    /// <summary>
    /// Writes the period's deduction as a Tip 3 document, with PuantajYansit given as the string
    /// 'True', which SQL Server converts to bit 1; GetExportDataByKesintiTipAsync and
    /// GetOdemeListesiAsync filter on both values. With dosyaNo D, yil Y and ay M the name reads "D
    /// Y/M Kesintisi", and UniqKey comes from NEWID on the server.
    /// </summary>
    public Task InsertAccrualDocumentAsync(int periodId, string dosyaId, DateTime tarih, string dosyaNo, string yil, string ay, decimal tutar)
        => ExecuteAsync("""
        insert into dbo.ATA_T_ICRADOSYAEKBELGE_KESTAKIP
            (DonemKapatma_ID, IcraDosya_ID, Tarih, [DosyaAdı], Aciklama, Tip, Tutar, UniqKey, PuantajYansit)
        values
            (@periodId, @dosyaId, @tarih,
             @dosyaAdi, @aciklama, 3, @tutar, NEWID(), 'True')
        """,
        new Dictionary<string, object?>
        {
            ["@periodId"] = periodId,
            ["@dosyaId"] = dosyaId,
            ["@tarih"] = tarih,
            ["@dosyaAdi"] = $"{dosyaNo} {yil}/{ay} Kesintisi",
            ["@aciklama"] = $"{yil}/{ay} Dönem Hesaplanan Kesinti",
            ["@tutar"] = tutar
        });

    /// <summary>
    /// Returns the new header ID for InsertAccrualDetailAsync. CreateDate is the local time of this
    /// call, and GetDeductionCasesAsync shows AdSoyad from the newest header whose SicilNo equals a
    /// case TC.
    /// </summary>
    public async Task<int> InsertAccrualHeaderAsync(int periodId, string dosyaNo, string dosyaTip, string sicilNo, string adSoyad, string sira, decimal toplamTutar, string yil, string ay)
    {
        return await ExecuteScalarIntAsync("""
        insert into dbo.ATA_T_HESAPBASLIK_KESTAKIP
            (DONEMKAPATMA_ID, DosyaNo, DosyaTip, SicilNo, AdSoyad, [Sıra], ToplamTutar, Yil, Ay, CreateDate)
        values
            (@periodId, @dosyaNo, @dosyaTip, @sicilNo, @adSoyad, @sira, @toplamTutar, @yil, @ay, @createDate);
        select cast(scope_identity() as int);
        """,
        new Dictionary<string, object?>
        {
            ["@periodId"] = periodId,
            ["@dosyaNo"] = dosyaNo,
            ["@dosyaTip"] = dosyaTip,
            ["@sicilNo"] = sicilNo,
            ["@adSoyad"] = adSoyad,
            ["@sira"] = sira,
            ["@toplamTutar"] = toplamTutar,
            ["@yil"] = yil,
            ["@ay"] = ay,
            ["@createDate"] = DateTime.Now
        });
    }

    /// <summary>
    /// Detail rows hang off a header through baslikId, which is how DeleteAccrualPeriodAsync finds
    /// them when a period is removed.
    /// </summary>
    public Task InsertAccrualDetailAsync(int baslikId, string sicilNo, string kazancTip, string kesintiTip, decimal kesintiTutar)
        => ExecuteAsync("""
        insert into dbo.ATA_T_HESAPHAREKET_KESTAKIP
            (Baslik_ID, SicilNo, KazancTip, KesintiTip, KesintiTutar)
        values
            (@baslikId, @sicilNo, @kazancTip, @kesintiTip, @kesintiTutar)
        """,
        new Dictionary<string, object?>
        {
            ["@baslikId"] = baslikId,
            ["@sicilNo"] = sicilNo,
            ["@kazancTip"] = kazancTip,
            ["@kesintiTip"] = kesintiTip,
            ["@kesintiTutar"] = kesintiTutar
        });

    /// <summary>
    /// DURUM is stored as true for each inserted row; BuildSicilMapAsync and the export and payment
    /// queries read SICILNO and ISYERI back from these rows by MERNISNO, year and month.
    /// </summary>
    public Task InsertAccrualHakedisAsync(string isyeri, string sicilNo, string mernis, string yil, string ay, decimal neti)
        => ExecuteAsync("""
        insert into dbo.ATA_T_HESAPDONEMHAKEDIS_KESTAKIP
            (ISYERI, SICILNO, MERNISNO, YIL, AY, NETI, DURUM)
        values
            (@isyeri, @sicilNo, @mernis, @yil, @ay, @neti, 'True')
        """,
        new Dictionary<string, object?>
        {
            ["@isyeri"] = isyeri,
            ["@sicilNo"] = sicilNo,
            ["@mernis"] = mernis,
            ["@yil"] = yil,
            ["@ay"] = ay,
            ["@neti"] = neti
        });

    /// <summary>
    /// Sums the PuantajYansit Tip 3 documents of one deduction type for one year and month, one row
    /// per document date and TC: two documents of 100 and 40 on the same date for one TC give one
    /// row with Tutar 140, while different dates give separate rows. ISYERI and SICILNO come from a
    /// HAKEDIS row of the document's month and year whose MERNISNO equals the TC, and stay NULL
    /// when there is none.
    /// </summary>
    public Task<DataTable> GetExportDataByKesintiTipAsync(string kesintiTipId, string yil, string ay)
        => QueryAsync("""
        select
            (select top 1 HESHAK.ISYERI
             from ATA_T_HESAPDONEMHAKEDIS_KESTAKIP AS HESHAK
             where try_cast(HESHAK.AY as int)  = month(HAR.Tarih)
               and try_cast(HESHAK.YIL as int) = year(HAR.Tarih)
               and HESHAK.MERNISNO = ICDOS.TC) AS ISYERI,
            (select top 1 HESHAK.SICILNO
             from ATA_T_HESAPDONEMHAKEDIS_KESTAKIP AS HESHAK
             where try_cast(HESHAK.AY as int)  = month(HAR.Tarih)
               and try_cast(HESHAK.YIL as int) = year(HAR.Tarih)
               and HESHAK.MERNISNO = ICDOS.TC) AS SICILNO,
            sum(HAR.Tutar) as Tutar
        from ATA_T_ICRADOSYAEKBELGE_KESTAKIP AS HAR
        inner join ATA_T_ICRADOSYA_KESTAKIP AS ICDOS on HAR.IcraDosya_ID = ICDOS.ID
        where ICDOS.KesintiTip_ID = @kesintiTipId
          and isnull(HAR.PuantajYansit, 0) = 1
          and HAR.Tip = 3
          and year(HAR.Tarih)  = try_cast(@yil as int)
          and month(HAR.Tarih) = try_cast(@ay as int)
        group by HAR.Tarih, ICDOS.TC
        """, new Dictionary<string, object?>
        {
            ["@kesintiTipId"] = kesintiTipId,
            ["@yil"] = yil,
            ["@ay"] = ay
        });

    /// <summary>
    /// Builds the payment list of one year and month from PuantajYansit Tip 3 documents, summed per
    /// TC, office, bank, deduction type and DosyaNo. The inner join drops cases whose office ID
    /// matches no office, while bank and type stay optional. Sirano numbers the rows from 1 with no
    /// defined order.
    /// </summary>
    public async Task<DataTable> GetOdemeListesiAsync(string yil, string ay)
    {
        var table = await QueryAsync("""
        select
            ROW_NUMBER() OVER(ORDER BY (SELECT 1)) as Sirano,
            ICDAI.IcraDai      AS IcraDairesi,
            cast(sum(HAR.Tutar) as decimal(28,2)) as Tutar,
            ICDBAN.UNVAN       AS BankaAdi,
            ICDBAN.IBAN,
            ICDOS.TC,
            ICDOS.DosyaNo,
            KESTIP.KesintiTip,
            year(HAR.Tarih)    AS OdemeYil,
            month(HAR.Tarih)   AS OdemeAy,
            (select top 1 HESHAK.ISYERI
             from ATA_T_HESAPDONEMHAKEDIS_KESTAKIP AS HESHAK
             where try_cast(HESHAK.AY  as int) = month(HAR.Tarih)
               and try_cast(HESHAK.YIL as int) = year(HAR.Tarih)
               and HESHAK.MERNISNO = ICDOS.TC) AS ISYERI,
            (select top 1 HESHAK.SICILNO
             from ATA_T_HESAPDONEMHAKEDIS_KESTAKIP AS HESHAK
             where try_cast(HESHAK.AY  as int) = month(HAR.Tarih)
               and try_cast(HESHAK.YIL as int) = year(HAR.Tarih)
               and HESHAK.MERNISNO = ICDOS.TC) AS SICILNO
        from ATA_T_ICRADOSYAEKBELGE_KESTAKIP AS HAR
        inner join ATA_T_ICRADOSYA_KESTAKIP        ICDOS  on HAR.IcraDosya_ID      = ICDOS.ID
        inner join dbo.ATA_T_ICRADAIRESI_KESTAKIP  ICDAI  on ICDAI.ID              = ICDOS.IcraDairesi_ID
        left  join dbo.ATA_T_ICRADAIRESIBANKA_KESTAKIP ICDBAN on ICDOS.IcraDairesiBanka_ID = ICDBAN.ID
        left  join dbo.ATA_T_KESINTITIP_KESTAKIP   KESTIP on ICDOS.KesintiTip_ID   = KESTIP.ID
        where isnull(HAR.PuantajYansit, 0) = 1
          and HAR.Tip = 3
          and year(HAR.Tarih)  = try_cast(@yil as int)
          and month(HAR.Tarih) = try_cast(@ay  as int)
        group by
            year(HAR.Tarih), month(HAR.Tarih),
            ICDOS.TC, ICDAI.IcraDai, ICDBAN.UNVAN, ICDBAN.IBAN,
            ICDOS.KesintiTip_ID, ICDOS.DosyaNo, KESTIP.KesintiTip
        """, new Dictionary<string, object?>
        {
            ["@yil"] = yil,
            ["@ay"]  = ay
        });

        // PersonelAdSoyad falls back to the TC, and Aciklama reads "<name> <DosyaNo> <KesintiTip>
        // ÖDM.<year>/<month>"; the month comes from month() as an int, so it has no leading zero.
        var personelMap = await BuildPersonelMapAsync();
        table.Columns.Add("PersonelAdSoyad", typeof(string));
        table.Columns.Add("Aciklama",        typeof(string));

        foreach (DataRow row in table.Rows)
        {
            var tc       = row["TC"]?.ToString() ?? string.Empty;
            var adSoyad  = personelMap.TryGetValue(tc, out var fn) ? fn : tc;
            var dosyaNo  = row["DosyaNo"]?.ToString() ?? string.Empty;
            var kestip   = row["KesintiTip"]?.ToString() ?? string.Empty;
            var odemeYil = row["OdemeYil"]?.ToString() ?? yil;
            var odemeAy  = row["OdemeAy"]?.ToString()  ?? ay;

            row["PersonelAdSoyad"] = adSoyad;
            row["Aciklama"]        = $"{adSoyad} {dosyaNo} {kestip} ÖDM.{odemeYil}/{odemeAy}";
        }

        return table;
    }
}
