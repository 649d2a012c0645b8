using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;

namespace EvvaTix.Erp.Jalraria.Desktop.Data;

/// <summary>
/// A case as the calculation reads it: its row from GetActiveCasesByTcAsync, the sum of its
/// payment documents and its deduction rules.
/// </summary>
public sealed record AccrualCase(DataRow Row, decimal OdenenBelge, DataTable Rules);

/// <summary>
/// Monthly deduction calculation, period close and payroll files. For each employee with an
/// active case, the period's net earnings come from the ERP (TIP=2 extra payments only when
/// <see cref="ApplicationSettings.IncludeTip2InCalculation"/>); cases of priority deduction types
/// take their share first, then the others in case order. A case deducts its fixed amount or,
/// without one, what its rules give (an amount, or a rate of the net earnings), never more than
/// remains on the case nor more than the earnings left.
/// </summary>
public sealed class AccrualService
{
    private readonly KestakipDataService _data;
    private readonly IErpConnector _erp;
    private readonly ApplicationSettingsStore _settingsStore;

    public AccrualService(KestakipDataService data, IErpConnector erp, ApplicationSettingsStore settingsStore)
    {
        _data = data;
        _erp = erp;
        _settingsStore = settingsStore;
    }

    /// <summary>
    /// Calculates the period for every employee with an active case, or for <paramref name="tc"/>
    /// alone, and records each one's earnings for the period (ATA_T_HESAPDONEMHAKEDIS_KESTAKIP).
    /// </summary>
    public async Task<List<AccrualBaslik>> CalculateAsync(string yil, string ay, string? tc = null)
    {
        var includeTip2 = _settingsStore.Read().IncludeTip2InCalculation;
        var names = await _data.BuildPersonelMapAsync();
        var tcList = tc is not null
            ? [tc]
            : (await _data.GetActiveCaseTcListAsync()).Rows.Cast<DataRow>()
                .Select(r => Text(r, "TC")).Where(t => t.Length > 0).ToList();

        var result = new List<AccrualBaslik>();
        foreach (var personelTc in tcList)
        {
            var puantaj = await _erp.GetPuantajNetAsync(personelTc, yil, ay);
            var cases = new List<AccrualCase>();
            foreach (var onlyPriority in new[] { true, false })
                foreach (DataRow row in (await _data.GetActiveCasesByTcAsync(personelTc, onlyPriority)).Rows)
                    cases.Add(await ReadCaseAsync(row));

            if (puantaj.Rows.Count > 0)
            {
                var (isyeri, sicilNo, neti) = Earnings(puantaj, includeTip2);
                await _data.InsertAccrualHakedisAsync(isyeri, sicilNo, personelTc, yil, ay, neti);
            }
            result.AddRange(Calculate(personelTc, names.GetValueOrDefault(personelTc, personelTc), puantaj, cases, includeTip2));
        }
        return result;
    }

    /// <summary>
    /// Rules are read by case ID, as the case editor saves them; rules kept only under the file
    /// number (older data) are read by it.
    /// </summary>
    private async Task<AccrualCase> ReadCaseAsync(DataRow row)
    {
        var id = Text(row, "ID");
        var odenen = await _data.GetOdenenTutarByDosyaAsync(id);
        var rules = await _data.GetDeductionRulesAsync(int.Parse(id, CultureInfo.InvariantCulture));
        if (rules.Rows.Count == 0)
            rules = await _data.GetDeductionRulesByDosyaNoAsync(Text(row, "DosyaNo"));
        return new AccrualCase(row, odenen.Rows.Count > 0 ? Amount(odenen.Rows[0], "Tutar") : 0m, rules);
    }

    /// <summary>The arithmetic of one employee's period, on rows already read.</summary>
    public static List<AccrualBaslik> Calculate(string tc, string adSoyad, DataTable puantaj,
        IEnumerable<AccrualCase> cases, bool includeTip2)
    {
        var (_, sicilNo, neti) = Earnings(puantaj, includeTip2);
        var available = neti;
        var result = new List<AccrualBaslik>();

        // OrderByDescending is stable, so the case order within each group stays.
        foreach (var c in cases.OrderByDescending(c => Text(c.Row, "TipOncelik") == "1"))
        {
            var row = c.Row;
            var baslik = new AccrualBaslik
            {
                DosyaId = Text(row, "ID"),
                Tc = tc,
                SicilNo = sicilNo,
                AdSoyad = adSoyad,
                DosyaNo = Text(row, "DosyaNo"),
                DosyaTip = Text(row, "KesintiTip"),
                Sira = Text(row, "Oncelik"),
                ToplamDosyaTutari = Amount(row, "BorcTutar") + Amount(row, "EkTutar"),
                ToplamOdenen = Amount(row, "OdenenTutar") + c.OdenenBelge,
            };
            baslik.Kalan = Math.Max(0, baslik.ToplamDosyaTutari - baslik.ToplamOdenen);
            var cap = Math.Round(Math.Min(baslik.Kalan, available), 2, MidpointRounding.ToZero);

            var lines = Flag(row, "SabitKesinti")
                ? [("", baslik.DosyaTip, Amount(row, "SabitKesintiTutar"))]
                : RuleLines(c.Rules, neti);
            foreach (var (kazancTip, kesintiTip, amount) in lines)
            {
                var tutar = Math.Min(Math.Round(amount, 2, MidpointRounding.AwayFromZero), cap - baslik.ToplamTutar);
                if (tutar <= 0) continue;
                baslik.Detaylar.Add(new AccrualDetay(kazancTip, kesintiTip, tutar));
                baslik.ToplamTutar += tutar;
            }

            if (baslik.ToplamTutar <= 0) continue;
            available -= baslik.ToplamTutar;
            result.Add(baslik);
        }
        return result;
    }

    /// <summary>"Oran" rules take that percentage of the net earnings; the others take their value as an amount.</summary>
    private static List<(string KazancTip, string KesintiTip, decimal Tutar)> RuleLines(DataTable rules, decimal neti)
    {
        var lines = new List<(string, string, decimal)>();
        foreach (DataRow rule in rules.Rows)
        {
            if (new[] { "KazancTip", "TutarOran", "Deger", "KesintiTip" }.Any(c => rule[c] is DBNull)) continue;
            var deger = Amount(rule, "Deger");
            var isRate = string.Equals(Text(rule, "TutarOran"), "Oran", StringComparison.OrdinalIgnoreCase);
            lines.Add((Text(rule, "KazancTip"), Text(rule, "KesintiTip"), isRate ? neti * deger / 100m : deger));
        }
        return lines;
    }

    /// <summary>Net earnings of the period's payroll rows, with the workplace and registry number of the first.</summary>
    private static (string Isyeri, string SicilNo, decimal Neti) Earnings(DataTable puantaj, bool includeTip2)
    {
        var first = puantaj.Rows.Count > 0 ? puantaj.Rows[0] : null;
        var neti = puantaj.Rows.Cast<DataRow>()
            .Where(r => includeTip2 || Text(r, "TIP") != "2")
            .Sum(r => Amount(r, "NETI"));
        return (first is null ? "" : Text(first, "ISYERI"), first is null ? "" : Text(first, "SICILNO"), neti);
    }

    /// <summary>
    /// Closes the period: the period row, then per case a payment document (Tip 3, dated the last
    /// day of the period), the header and its details; then writes the payroll files.
    /// </summary>
    public async Task<int> SavePeriodAsync(string yil, string ay, List<AccrualBaslik> liste)
    {
        var year = int.Parse(yil, CultureInfo.InvariantCulture);
        var month = int.Parse(ay, CultureInfo.InvariantCulture);
        var tarih = new DateTime(year, month, DateTime.DaysInMonth(year, month));

        var periodId = await _data.CreateAccrualPeriodAsync(yil, ay);
        foreach (var b in liste)
        {
            await _data.InsertAccrualDocumentAsync(periodId, b.DosyaId, tarih, b.DosyaNo, yil, ay, b.ToplamTutar);
            var baslikId = await _data.InsertAccrualHeaderAsync(periodId, b.DosyaNo, b.DosyaTip, b.SicilNo, b.AdSoyad, b.Sira, b.ToplamTutar, yil, ay);
            foreach (var d in b.Detaylar)
                await _data.InsertAccrualDetailAsync(baslikId, b.SicilNo, d.KazancTip, d.KesintiTip, d.Tutar);
        }

        await ExportNetsisFilesAsync(yil, ay);
        return periodId;
    }

    /// <summary>
    /// Writes one payroll import file per deduction type that has payments in the period, to
    /// DonemCikti/{ay}{yil}/{deduction type}.txt: a header line, then "ISYERI;SICILNO;YIL;AY;TUTAR".
    /// </summary>
    public async Task ExportNetsisFilesAsync(string yil, string ay)
    {
        var folder = Path.GetFullPath(Path.Combine("DonemCikti", ay + yil));
        Directory.CreateDirectory(folder);
        foreach (DataRow type in (await _data.GetDeductionTypesAsync()).Rows)
        {
            var rows = await _data.GetExportDataByKesintiTipAsync(Text(type, "ID"), yil, ay);
            if (rows.Rows.Count == 0) continue;

            var lines = new List<string> { "ISYERI;SICILNO;YIL;AY;TUTAR" };
            foreach (DataRow r in rows.Rows)
                lines.Add(string.Join(';', Text(r, "ISYERI"), Text(r, "SICILNO"), yil, ay,
                    Amount(r, "Tutar").ToString("0.00", CultureInfo.InvariantCulture)));

            var name = string.Concat(Text(type, "KesintiTip").Split(Path.GetInvalidFileNameChars()));
            await File.WriteAllLinesAsync(Path.Combine(folder, (name.Length > 0 ? name : Text(type, "ID")) + ".txt"), lines, Encoding.UTF8);
        }
    }

    private static string Text(DataRow row, string column)
        => row.Table.Columns.Contains(column) && row[column] is not DBNull ? Convert.ToString(row[column], CultureInfo.InvariantCulture)!.Trim() : "";

    private static decimal Amount(DataRow row, string column)
        => row.Table.Columns.Contains(column) && row[column] is not DBNull ? Convert.ToDecimal(row[column], CultureInfo.InvariantCulture) : 0m;

    private static bool Flag(DataRow row, string column)
        => row.Table.Columns.Contains(column) && row[column] is not DBNull && Convert.ToBoolean(row[column], CultureInfo.InvariantCulture);
}
