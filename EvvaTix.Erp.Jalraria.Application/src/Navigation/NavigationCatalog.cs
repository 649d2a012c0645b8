/*
 * Provides a fixed, ordered menu of navigation entries. Each entry pairs a Turkish display label
 * with a kebab-case key and a group name, and the fourth argument is true in every entry.
 */
using System.Collections.Generic;

namespace EvvaTix.Erp.Jalraria.Application.Navigation;

public static class NavigationCatalog
{
    /// <summary>
    /// Built once, when the class is first used, and shared by every caller. Entries of the same
    /// group sit next to each other, so a new entry must go inside its group's run to keep that
    /// order. All twenty keys are distinct, so a lookup by key finds at most one entry.
    /// </summary>
    public static IReadOnlyList<NavigationItem> Items { get; } =
    [
        new("Ana Sayfa", "dashboard", "Genel", true),
        new("Kesinti Dosyası Listesi", "deduction-case-list", "Kesinti Dosyaları", true),
        new("Virman / Dosya Kopyalama", "case-transfer", "Kesinti Dosyaları", true),
        new("Borç Hakediş Hesaplama", "accrual-calculation", "Hakediş İşlemleri", true),
        new("Hakediş Geçmişleri", "accrual-history", "Hakediş İşlemleri", true),
        new("Personel Kesinti Dosyaları", "employee-deduction-report", "Raporlar", true),
        new("Ödeme Listesi", "payment-list-report", "Raporlar", true),
        new("Kesinti Kontrol Raporu", "deduction-control-report", "Raporlar", true),
        new("ERP Karşılaştırma Raporu", "erp-comparison-report", "Raporlar", true),
        new("Personeller", "employees", "Tanımlar", true),
        new("Kesinti Tipleri", "deduction-types", "Tanımlar", true),
        new("İcra Daireleri", "enforcement-offices", "Tanımlar", true),
        new("İcra Dairesi Bankaları", "enforcement-office-bank-accounts", "Tanımlar", true),
        new("ERP Bağlantıları", "erp-connections", "Entegrasyon", true),
        new("Manuel Senkronizasyon", "manual-sync", "Entegrasyon", true),
        new("Senkronizasyon Geçmişi", "sync-history", "Entegrasyon", true),
        new("Ayarlar", "application-settings", "Yönetim", true),
        new("Kullanıcılar", "users", "Yönetim", true),
        new("İşlem Logları", "audit-logs", "Yönetim", true),
        new("Lisans ve Aktivasyon", "license-activation", "Yönetim", true)
    ];
}
