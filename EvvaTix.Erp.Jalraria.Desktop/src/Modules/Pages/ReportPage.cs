using System.Data;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Read-only list page; one class serves every report whose query takes no period (employees,
/// employee deduction cases). The title is also the base name of print and export output.
/// </summary>
public sealed class ReportPage : ReadOnlyGridPageBase
{
    public ReportPage(KestakipDataService ds, Action<string> pub, string title, Func<Task<DataTable>> loader) : base(ds, pub, title, loader) { }
}
