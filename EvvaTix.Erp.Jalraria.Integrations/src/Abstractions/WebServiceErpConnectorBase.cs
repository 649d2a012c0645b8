using System.Data;
using System.Net.Http.Headers;
using System.Text.Json;
using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Integrations.Abstractions;

/// <summary>
/// REST API tabanlı ERP'ler (Logo Bulut ERP, Logo J-HR, Dia) için soyut temel sınıf.
/// Her connector bu sınıfı extend edip ERP tipini (ve gerekiyorsa token alımını) verir; her sorgu,
/// ERP tipinin servis isimlerinden (<see cref="ErpTypeExtensions.GetDefaultSourceNames"/> ya da
/// ayarlar) birine tek GET isteğidir. Farklı bir endpoint'i olan connector metodu override eder.
/// 
/// Sorgu yapısı:
///   {BaseUrl}/{relativeUrl} → GET isteği
///   Token: Authorization: Bearer {token}
///   Response JSON → DataTable parse edilir.
/// </summary>
public abstract class WebServiceErpConnectorBase : IErpConnector
{
    protected readonly HttpClient HttpClient;
    protected readonly string BaseUrl;
    protected readonly string CompanyCode;
    protected readonly string UserName;
    protected readonly string Password;
    protected readonly string ApiKey;
    protected readonly string ApiSecret;

    protected string? _cachedToken;
    protected DateTime _tokenExpiry = DateTime.MinValue;

    /// <summary>Servis isimleri: personel listesi, personel bilgisi, puantaj, kazanç/kesinti tanımları.</summary>
    protected readonly (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions) Sources;

    public abstract string ErpType { get; }

    /// <param name="sources">Ayarlardaki servis isimleri; verilmezse ERP tipinin varsayılanları.</param>
    protected WebServiceErpConnectorBase(Domain.Erp.ErpType erpType, (string Employees, string EmployeeDetails, string AttendanceSummaries, string EarningDeductions)? sources,
        string baseUrl, string companyCode, string userName, string password, string apiKey, string apiSecret)
        : this(baseUrl, companyCode, userName, password, apiKey, apiSecret)
    {
        Sources = sources ?? erpType.GetDefaultSourceNames();
    }

    protected WebServiceErpConnectorBase(string baseUrl, string companyCode, string userName, string password,
        string apiKey = "", string apiSecret = "")
    {
        BaseUrl = baseUrl.TrimEnd('/');
        CompanyCode = companyCode;
        UserName = userName;
        Password = password;
        ApiKey = apiKey;
        ApiSecret = apiSecret;

        // A request that runs past 30 seconds makes SendAsync throw TaskCanceledException.
        HttpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(30)
        };
    }

    /// <summary>
    /// Geçerli önbellekteki token'ı döndürür.
    /// Token URL'i boş ise token alınmaz — API Key ile çalışan servisler için.
    /// </summary>
    protected virtual async Task<string?> GetTokenAsync()
    {
        // _tokenExpiry starts at DateTime.MinValue, so the cache is used only once both a token
        // and a future expiry have been set.
        if (_cachedToken is not null && DateTime.UtcNow < _tokenExpiry)
        {
            return _cachedToken;
        }

        // A null or blank token URL means no bearer header is added in GetAsync.
        if (string.IsNullOrWhiteSpace(GetTokenUrl()))
        {
            return null; // API Key ile çalışan servisler token gerektirmez
        }

        await Task.CompletedTask;
        return null; // Alt connector'lar override eder
    }

    protected virtual string? GetTokenUrl() => null;

    /// <summary>
    /// Uzak endpoint'e GET isteği atar.
    /// Her connector bu metodu kullanarak kendi sorgularını çalıştırır.
    /// </summary>
    protected async Task<HttpResponseMessage> GetAsync(string relativeUrl)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, $"{BaseUrl}/{relativeUrl}");

        var token = await GetTokenAsync();
        if (token is not null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        // A bearer token and an API key can both be sent on the same request.
        if (!string.IsNullOrWhiteSpace(ApiKey))
        {
            request.Headers.Add("X-Api-Key", ApiKey);
        }

        var response = await HttpClient.SendAsync(request);
        // Any non-2xx status throws HttpRequestException, so callers only ever receive successful
        // responses.
        response.EnsureSuccessStatusCode();
        return response;
    }

    /// <summary>
    /// {service}?{ad}={değer}&amp;... adresine tek GET isteği atar ve JSON yanıtı DataTable olarak okur.
    /// </summary>
    protected async Task<DataTable> GetTableAsync(string service, params (string Name, string Value)[] query)
    {
        var queryString = string.Join("&", query.Select(q => $"{q.Name}={Uri.EscapeDataString(q.Value)}"));
        using var response = await GetAsync(query.Length == 0 ? service : $"{service}?{queryString}");
        return await ResponseToDataTableAsync(response);
    }

    /// <summary>
    /// JSON array response → DataTable dönüşümü.
    /// Beklenen format: [ {...}, {...} ]
    /// </summary>
    protected static async Task<DataTable> ResponseToDataTableAsync(HttpResponseMessage response)
    {
        var json = await response.Content.ReadAsStringAsync();
        var table = new DataTable();

        // A top-level value that is not an array of objects throws JsonException. A literal null
        // gives a null list, which is returned as an empty table.
        var items = JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(json,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        if (items is null || items.Count == 0)
        {
            return table;
        }

        // Kolon başlıklarını oluştur
        foreach (var key in items.SelectMany(item => item.Keys).Distinct())
        {
            // Columns come from every object, in the order their keys first appear. Keys missing
            // from an object leave DBNull in that cell.
            table.Columns.Add(key, typeof(string));
        }

        // Satırları doldur
        foreach (var item in items)
        {
            var row = table.NewRow();
            foreach (var (key, value) in item)
            {
                // Every cell is stored as a string. Numbers and booleans keep their JSON text,
                // nested objects and arrays become raw JSON, and JSON null becomes DBNull.
                row[key] = value.ValueKind != JsonValueKind.Null ? value.ToString() : DBNull.Value;
            }

            table.Rows.Add(row);
        }

        return table;
    }

    // ── IErpConnector: her metot, servisine argümanları sorgu dizesinde giden tek GET isteği ──

    public virtual async Task<DataTable> GetPersonelListesiAsync()
        => PersonelColumns.AddAdSoyad(await GetTableAsync(Sources.Employees));

    public virtual Task<DataTable> GetPersonelBilgiAsync(string tc)
        => GetTableAsync(Sources.EmployeeDetails, ("tc", tc));

    public virtual Task<DataTable> GetPuantajNetAsync(string tc, string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("tc", tc), ("yil", yil), ("ay", ay));

    public virtual Task<DataTable> GetKykTanimAsync()
        => GetTableAsync(Sources.EarningDeductions);

    public virtual Task<DataTable> GetKykBrutOranAsync(string sicilNo, string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("sicilNo", sicilNo), ("yil", yil), ("ay", ay));

    public virtual Task<DataTable> GetPuantajKesintileriAsync(string yil, string ay)
        => GetTableAsync(Sources.AttendanceSummaries, ("yil", yil), ("ay", ay));
}
