/*
 * Maps each ErpType to its connection mode, its display text and its four default source names.
 * ToDisplayString and ParseDisplayString are built to round-trip: each display string parses back
 * to the same type. Netsis is the fallback everywhere, so an unknown enum value or unrecognised
 * text is treated as Netsis, which connects by SQL.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Erp;

public static class ErpTypeExtensions
{
    /// <summary>
    /// Only LogoBulutErp, LogoJHR and Dia use the web service; every other value, even one outside
    /// the enum, falls to Sql.
    /// </summary>
    public static ErpConnectionMode GetConnectionMode(this ErpType erpType)
    {
        return erpType is ErpType.LogoBulutErp or ErpType.LogoJHR or ErpType.Dia
            ? ErpConnectionMode.WebService
            : ErpConnectionMode.Sql;
    }

    public static bool IsWebService(this ErpType erpType)
    {
        return erpType.GetConnectionMode() == ErpConnectionMode.WebService;
    }

    public static string ToDisplayString(this ErpType erpType) => erpType switch
    {
        ErpType.Netsis          => "Netsis",
        ErpType.Logo            => "Logo",
        ErpType.LogoBulutErp    => "Logo Bulut ERP",
        ErpType.LogoJHR         => "Logo J-HR",
        ErpType.LogoJHROnPremise => "Logo J-HR (On Premise)",
        ErpType.Dia             => "Dia",
        _                       => "Netsis",
    };

    /// <summary>
    /// The match is exact and case-sensitive: "logo" or " Logo" gives Netsis, just as "Netsis" does
    /// through the default branch.
    /// </summary>
    public static ErpType ParseDisplayString(string display) => display switch
    {
        "Logo"               => ErpType.Logo,
        "Logo Bulut ERP"     => ErpType.LogoBulutErp,
        "Logo J-HR"          => ErpType.LogoJHR,
        "Logo J-HR (On Premise)" => ErpType.LogoJHROnPremise,
        "Dia"                => ErpType.Dia,
        _                    => ErpType.Netsis,
    };

    /// <summary>
    /// Returns names for employees, employee details, attendance summaries and earning deductions,
    /// in that order. The default branch supplies the Netsis names and also covers undefined
    /// values.
    /// </summary>
    public static (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions) GetDefaultSourceNames(this ErpType erpType) => erpType switch
    {
        ErpType.Logo             => ("LOGO_PERSONEL_LISTE_VIEW", "LOGO_PERSONEL_BILGI_VIEW", "LOGO_PUANTAJ", "LOGO_KAZANC_KESINTI"),
        ErpType.LogoBulutErp     => ("LOGO_BULUT_PERSONEL_SERVICE", "LOGO_BULUT_PERSONEL_BILGI_SERVICE", "LOGO_BULUT_PUANTAJ_SERVICE", "LOGO_BULUT_KAZANC_KESINTI_SERVICE"),
        ErpType.LogoJHR          => ("LOGO_JHR_PERSONEL_SERVICE", "LOGO_JHR_PERSONEL_BILGI_SERVICE", "LOGO_JHR_PUANTAJ_SERVICE", "LOGO_JHR_KAZANC_KESINTI_SERVICE"),
        ErpType.LogoJHROnPremise => ("LOGO_JHR_PERSONEL_LISTE_VIEW", "LOGO_JHR_PERSONEL_BILGI_VIEW", "LOGO_JHR_PUANTAJ", "LOGO_JHR_KAZANC_KESINTI"),
        ErpType.Dia              => ("DIA_PERSONEL_LISTE_SERVICE", "DIA_PERSONEL_BILGI_SERVICE", "DIA_PUANTAJ_SERVICE", "DIA_KAZANC_KESINTI_SERVICE"),
        _                        => ("ATA_W_PERSONEL_LISTE_KESTAKIP", "ATA_W_PERSONELBILGI", "TBLPUANTAJ", "KYKM_AD"),
    };
}
