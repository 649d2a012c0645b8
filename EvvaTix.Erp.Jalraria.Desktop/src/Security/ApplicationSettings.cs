using System.IO;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using EvvaTix.Erp.Jalraria.Domain.Provisioning;

namespace EvvaTix.Erp.Jalraria.Desktop.Security;

/// <summary>
/// Everything the program keeps in the encrypted settings file: the Kestakip database, the ERP
/// connection, calculation and document options, the activation details and what the
/// provisioning file supplies. Ports are kept as text; blank means the provider's default.
/// </summary>
public sealed class ApplicationSettings
{
    // Kesinti Takip veritabanı
    public string ServerName { get; set; } = string.Empty;
    public string KestakipPort { get; set; } = string.Empty;
    public string KestakipDatabaseName { get; set; } = string.Empty;
    public KestakipDbProvider KestakipProvider { get; set; } = KestakipDbProvider.MSSQL;
    public string SqlUserName { get; set; } = string.Empty;
    public string SqlPassword { get; set; } = string.Empty;
    public bool UseIntegratedSecurity { get; set; }
    public bool TrustServerCertificate { get; set; } = true;
    public bool Encrypt { get; set; }

    // ERP bağlantısı
    public ErpType ErpType { get; set; } = ErpType.Netsis;
    /// <summary>Follows from the ERP type: Logo Bulut ERP, Logo J-HR and Dia are web services.</summary>
    public ErpConnectionMode ErpConnectionMode => ErpType.GetConnectionMode();
    public SqlErpSettings SqlErp { get; set; } = new();
    public WebServiceErpSettings WebServiceErp { get; set; } = new();

    // ERP kaynak isimleri (ayarlar sayfası; boş olan, ERP tipinin varsayılan ismidir)
    public string PayrollEarningsViewName { get; set; } = string.Empty;
    public string PayrollInfoViewName { get; set; } = string.Empty;
    public string PayrollMonthlyTableName { get; set; } = string.Empty;
    public string PayrollDefinitionTableName { get; set; } = string.Empty;

    /// <summary>The source names the ERP connector reads, in GetDefaultSourceNames order; a blank one is the ERP type's default.</summary>
    public (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions) GetErpSourceNames()
    {
        var d = ErpType.GetDefaultSourceNames();
        static string Or(string value, string fallback) => string.IsNullOrWhiteSpace(value) ? fallback : value;
        return (Or(PayrollEarningsViewName, d.Employees), Or(PayrollInfoViewName, d.EmployeeDetails),
            Or(PayrollMonthlyTableName, d.AttendanceSummaries), Or(PayrollDefinitionTableName, d.EarningDeductions));
    }

    // Hesaplama ve doküman ayarları
    /// <summary>When true, the ERP's TIP=2 extra payments count toward the earnings that deductions come from.</summary>
    public bool IncludeTip2InCalculation { get; set; }
    public string DocumentStoragePath { get; set; } = Path.Combine(AppPaths.RootFolder, "Belgeler");

    // Aktivasyon talep bilgileri
    public string ActivationCompanyTitle { get; set; } = string.Empty;
    public string ActivationCompanyName { get; set; } = string.Empty;
    public string ActivationAuthorizedPerson { get; set; } = string.Empty;
    public string ActivationPhone { get; set; } = string.Empty;
    public string ActivationEmail { get; set; } = string.Empty;

    // Kurulum (provisioning) dosyasından gelenler
    public GeneralOptions General { get; set; } = new();
    public EmailOptions Email { get; set; } = new();

    /// <summary>True once the setup wizard has saved the Kestakip database's server and name.</summary>
    public bool IsConfigured =>
        !string.IsNullOrWhiteSpace(ServerName) && !string.IsNullOrWhiteSpace(KestakipDatabaseName);
}

/// <summary>SQL Server ERP (Netsis, Logo, Logo J-HR On Premise) connection fields.</summary>
public sealed class SqlErpSettings
{
    public string ServerName { get; set; } = string.Empty;
    public string Port { get; set; } = string.Empty;
    public string DatabaseName { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public bool UseIntegratedSecurity { get; set; }
    public bool TrustServerCertificate { get; set; } = true;
    public bool Encrypt { get; set; }
}

/// <summary>Web-service ERP (Logo Bulut ERP, Logo J-HR, Dia) connection fields.</summary>
public sealed class WebServiceErpSettings
{
    public string BaseUrl { get; set; } = string.Empty;
    public string CompanyCode { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string ApiSecret { get; set; } = string.Empty;
    public string TokenUrl { get; set; } = string.Empty;
}
