namespace EvvaTix.Erp.Jalraria.Desktop.Data;

/// <summary>
/// One case's deduction for the calculated period: the header row saved to
/// ATA_T_HESAPBASLIK_KESTAKIP, with its detail lines for ATA_T_HESAPHAREKET_KESTAKIP.
/// </summary>
public sealed class AccrualBaslik
{
    /// <summary>ID of the case (ATA_T_ICRADOSYA_KESTAKIP).</summary>
    public string DosyaId { get; set; } = string.Empty;
    public string Tc { get; set; } = string.Empty;
    public string SicilNo { get; set; } = string.Empty;
    public string AdSoyad { get; set; } = string.Empty;
    public string DosyaNo { get; set; } = string.Empty;
    public string DosyaTip { get; set; } = string.Empty;
    public string Sira { get; set; } = string.Empty;
    /// <summary>Debt plus extra amount.</summary>
    public decimal ToplamDosyaTutari { get; set; }
    /// <summary>Paid before this period: the case's paid amount plus its payment documents.</summary>
    public decimal ToplamOdenen { get; set; }
    /// <summary>What remained before this period's deduction.</summary>
    public decimal Kalan { get; set; }
    /// <summary>This period's deduction, the sum of the detail lines.</summary>
    public decimal ToplamTutar { get; set; }
    public List<AccrualDetay> Detaylar { get; } = new();
}

/// <summary>One deduction line: the earning it is taken from, the payroll deduction code and the amount.</summary>
public sealed record AccrualDetay(string KazancTip, string KesintiTip, decimal Tutar);
