using System.Data;

namespace EvvaTix.Erp.Jalraria.Integrations.Abstractions;

/// <summary>
/// ERP bağlantı adaptörünün temel sözleşmesi.
/// Logo Tiger, Logo Bulut ERP (GO3) ve Dia entegrasyonları
/// bu interface'i uygular.
///
/// Seçim: Logo Tiger (SQL/Go SQL) | Logo Bulut ERP (REST API) | Dia (REST API)
/// </summary>
public interface IErpConnector
{
    /// <summary>Desteklenen ERP tipi: Logo, LogoBulutErp veya Dia</summary>
    string ErpType { get; }

    /// <summary>Aktif personel listesi.</summary>
    Task<DataTable> GetPersonelListesiAsync();

    /// <summary>TC ile belirli personel bilgisi.</summary>
    Task<DataTable> GetPersonelBilgiAsync(string tc);

    /// <summary>Belirli yıl-ay için net puantaj hesapları.</summary>
    Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay);

    /// <summary>KYK kesinti tanım tablosu.</summary>
    Task<DataTable> GetKykTanimAsync();

    /// <summary>KYK ücret brüt oranlar (personel bazlı).</summary>
    Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay);

    /// <summary>Belirli yıl-ay için puantaj kesintileri.</summary>
    Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay);
}
