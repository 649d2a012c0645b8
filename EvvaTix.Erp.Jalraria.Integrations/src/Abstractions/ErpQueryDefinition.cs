namespace EvvaTix.Erp.Jalraria.Integrations.Abstractions;

/// <summary>
/// ERP üzerinden okunacak, önceden tanımlanmış read-only sorgu şablonu.
/// </summary>
public sealed class ErpQueryDefinition
{
    /// <summary>Örn. GetPersonelListesi, GetPuantajNet, GetPersonelBilgiTc, GetKykTanim, GetPuantajKesintileri.</summary>
    public string QueryId { get; set; } = string.Empty;

    /// <summary>Desteklenen ERP tipi: Logo, LogoBulutErp, Dia</summary>
    public string ErpType { get; set; } = string.Empty;

    /// <summary>İnsan tarafından anlamlı açıklama.</summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>Hedef ERP veritabanı: ERP (default), Personel, UNITE, Ana</summary>
    public string TargetDatabase { get; set; } = "ERP";

    /// <summary>
    /// Sorgu parametrelerinin adları.
    /// </summary>
    public List<string> Parameters { get; set; } = new();

    /// <summary>
    /// ERP'de okunacak SQL.
    /// </summary>
    public string Sql { get; set; } = string.Empty;

    /// <summary>
    /// Sorgu için gerekli ERP object listesi.
    /// </summary>
    public List<string> RequiredObjects { get; set; } = new();

    /// <summary>
    /// Açıklayıcı notlar.
    /// </summary>
    public string Notes { get; set; } = string.Empty;
}
