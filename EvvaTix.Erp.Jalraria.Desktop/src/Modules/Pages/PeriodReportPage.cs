using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Read-only report for one year and month (payment list, deduction control, ERP comparison). The
/// period starts at the current month; the "Dönem" button changes it and reloads the grid.
/// </summary>
public sealed class PeriodReportPage : ReadOnlyGridPageBase
{
    private readonly StrongBox<DateTime> _period;

    public PeriodReportPage(KestakipDataService ds, Action<string> pub, string title, Func<string, string, Task<DataTable>> loader)
        : this(ds, pub, title, loader, new StrongBox<DateTime>(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1))) { }

    // The period box is made before the base constructor so that the loader it receives can read it.
    private PeriodReportPage(KestakipDataService ds, Action<string> pub, string title, Func<string, string, Task<DataTable>> loader, StrongBox<DateTime> period)
        : base(ds, pub, title, () => loader(period.Value.Year.ToString(CultureInfo.InvariantCulture), period.Value.Month.ToString("00", CultureInfo.InvariantCulture)))
        => _period = period;

    // The click handler reads _period only when clicked, after the constructor has set it.
    protected override Button[] LeftButtons()
    {
        var button = ActionButton("📅", "Dönem Seç");
        button.Click += async (_, _) => await ChoosePeriodAsync();
        return new Button[] { button };
    }

    private async Task ChoosePeriodAsync()
    {
        var dialog = new SingleTextEditDialog("Dönem (YYYY-AA)", _period.Value.ToString("yyyy-MM", CultureInfo.InvariantCulture)) { Owner = Window.GetWindow(this) };
        if (dialog.ShowDialog() != true) return;
        if (!DateTime.TryParseExact(dialog.Value.Trim(), "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var period))
        { PublishMessage("Dönemi YYYY-AA biçiminde giriniz, örneğin 2024-05."); return; }
        _period.Value = period;
        PublishMessage("Dönem yükleniyor: " + dialog.Value.Trim());
        await LoadAsync();
    }
}
