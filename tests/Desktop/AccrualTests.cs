/*
 * Feeds AccrualService.Calculate with hand-built DataTables: a shared table of case rows, a rule
 * table per case, and a payroll table of net earnings by TIP. The tests trace how one net figure
 * is split between cases with priority cases served first, how each rule is capped by what is
 * still owed on its case, and how type 2 earnings enter the base only when includeTip2 is set.
 */
using System.Data;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Tests.Desktop;

/// <summary>The calculation's arithmetic on rows shaped like GetActiveCasesByTcAsync, the rules and the ERP payroll.</summary>
public sealed class AccrualTests
{
    /// <summary>
    /// A single table holds every case row, so all rows built by Case share one column schema.
    /// </summary>
    private readonly DataTable _cases = new();

    public AccrualTests()
    {
        foreach (var c in new[] { "ID", "DosyaNo", "KesintiTip", "Oncelik", "TipOncelik" }) _cases.Columns.Add(c);
        foreach (var c in new[] { "BorcTutar", "EkTutar", "OdenenTutar", "SabitKesintiTutar" }) _cases.Columns.Add(c, typeof(decimal));
        _cases.Columns.Add("SabitKesinti", typeof(bool));
    }

    private AccrualCase Case(int id, bool priority, decimal borc, decimal odenenBelge = 0, decimal? sabit = null,
        params (string TutarOran, decimal Deger)[] rules)
    {
        // Values follow the column order set in the constructor. A priority case gets KesintiTip
        // "Nafaka" and TipOncelik 1, and SabitKesinti is true only when a fixed amount is passed.
        var row = _cases.Rows.Add(id, "D" + id, priority ? "Nafaka" : "İcra", id, priority ? 1 : 0, borc, 0m, 0m, sabit ?? 0m, sabit.HasValue);
        var table = new DataTable();
        foreach (var c in new[] { "KazancTip", "TutarOran", "KesintiTip" }) table.Columns.Add(c);
        table.Columns.Add("Deger", typeof(decimal));
        // Every rule applies to the NET earnings and carries KesintiTip "K" plus the case id.
        foreach (var (tutarOran, deger) in rules) table.Rows.Add("NET", tutarOran, "K" + id, deger);
        return new AccrualCase(row, odenenBelge, table);
    }

    private static DataTable Puantaj(params (string Tip, decimal Neti)[] rows)
    {
        var table = new DataTable();
        foreach (var c in new[] { "ISYERI", "SICILNO", "TIP" }) table.Columns.Add(c);
        table.Columns.Add("NETI", typeof(decimal));
        // Every row gets the same ISYERI and SICILNO, and only TIP and NETI vary. The SICILNO
        // value surfaces in the results as SicilNo.
        foreach (var (tip, neti) in rows) table.Rows.Add("01", "S7", tip, neti);
        return table;
    }

    [Fact]
    public void PriorityCasesTakeTheEarningsFirst()
    {
        var other = Case(1, priority: false, borc: 5000, rules: ("Tutar", 800));
        var priority = Case(2, priority: true, borc: 5000, sabit: 600);

        // Worked numbers: the net is 1000. The priority case takes its fixed 600 first, leaving
        // 400, which caps the other case's 800 rule. Results are listed in that same order.
        var result = AccrualService.Calculate("111", "Ali Veli", Puantaj(("1", 1000)), [other, priority], includeTip2: false);

        Assert.Equal(new[] { ("D2", 600m), ("D1", 400m) }, result.Select(b => (b.DosyaNo, b.ToplamTutar)));
        Assert.Equal(("S7", "Nafaka"), (result[0].SicilNo, result[0].Detaylar.Single().KesintiTip));
    }

    [Fact]
    public void RulesByRateAndAmountStopAtWhatRemainsOnTheCase()
    {
        // Owed 1000 with 450 already paid leaves 550. Twenty-five percent of 2000 is 500. The
        // first 100 rule is cut to the remaining 50, and the 70 rule gets nothing, so it adds no
        // detail line.
        var c = Case(1, priority: false, borc: 1000, odenenBelge: 450, rules: [("Oran", 25), ("Tutar", 100), ("Tutar", 70)]);

        var b = Assert.Single(AccrualService.Calculate("111", "Ali Veli", Puantaj(("1", 2000)), [c], includeTip2: false));

        Assert.Equal((450m, 550m, 550m), (b.ToplamOdenen, b.Kalan, b.ToplamTutar));
        Assert.Equal(new[] { 500m, 50m }, b.Detaylar.Select(d => d.Tutar));
    }

    [Theory]
    [InlineData(false, 100)]
    [InlineData(true, 200)]
    public void Tip2PaymentsCountOnlyWhenSwitchedOn(bool includeTip2, decimal expected)
    {
        // A 10 percent rule on the type 1 net of 1000 gives 100. Counting the type 2 row too
        // doubles the base to 2000 and the result to 200.
        var c = Case(1, priority: false, borc: 5000, rules: ("Oran", 10));

        var b = Assert.Single(AccrualService.Calculate("111", "Ali Veli", Puantaj(("1", 1000), ("2", 1000)), [c], includeTip2));

        Assert.Equal(expected, b.ToplamTutar);
    }
}
