/*
 * Runs the three web-service ERP connectors against an HttpListener on a free loopback port. A
 * background loop answers each request through the replaceable _answer function. It logs each
 * request as method, path with query, and body, followed by the Authorization and X-Api-Key
 * headers separated by bars. Each test can then assert the exact requests a connector made.
 */
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvvaTix.Erp.Jalraria.Integrations.Dia;
using EvvaTix.Erp.Jalraria.Integrations.LogoBulutErp;
using EvvaTix.Erp.Jalraria.Integrations.LogoJHR;

namespace EvvaTix.Erp.Jalraria.Tests.Integrations;

public sealed class WebServiceConnectorTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<string> _requests = new();
    /// <summary>
    /// By default _answer replies 200 with an empty JSON array. Tests replace it before making the
    /// calls they want answered differently.
    /// </summary>
    private Func<HttpListenerRequest, (int Status, string Body)> _answer = _ => (200, "[]");
    private readonly string _baseUrl;

    public WebServiceConnectorTests()
    {
        // Starting a TcpListener on port 0 gives a free port, which is released again so the
        // HttpListener can bind to it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _baseUrl = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(_baseUrl + "/");
        _listener.Start();
        // The loop is not awaited and keeps accepting until Dispose closes the listener.
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var request = context.Request;
                // The request body is read in full before logging. For a GET it is empty, which
                // leaves a trailing space after the path.
                var form = new StreamReader(request.InputStream).ReadToEnd();
                lock (_requests)
                    _requests.Add($"{request.HttpMethod} {request.Url!.PathAndQuery} {form}|{request.Headers["Authorization"]}|{request.Headers["X-Api-Key"]}");
                var (status, body) = _answer(request);
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
    }

    public void Dispose() => _listener.Close();

    [Fact]
    public async Task LogoBulut_GetsBearerTokenOnce_AndSendsArgumentsInQueryString()
    {
        // Requests to /auth/token get a token, and every other path gets one data row.
        _answer = r => r.Url!.AbsolutePath == "/auth/token"
            ? (200, """{"access_token":"tok1","expires_in":3600}""")
            : (200, """[{"TC":"1","NET":"100.5"}]""");
        var connector = new LogoBulutErpConnector(_baseUrl, "F1", "ali", "s3cret", "key", "sec");

        var net = await connector.GetPuantajNetAsync("1", "2024", "3");
        await connector.GetKykBrutOranAsync("S 7", "2024", "3");

        Assert.Equal("100.5", net.Rows[0]["NET"]);
        // Three requests in total: the token is fetched once and reused by both data calls.
        Assert.Equal(3, _requests.Count);
        // The username, password, API key and secret go in the form body as a password grant.
        Assert.StartsWith("POST /auth/token grant_type=password&username=ali&password=s3cret&client_id=key&client_secret=sec|", _requests[0]);
        Assert.Equal("GET /LOGO_BULUT_PUANTAJ_SERVICE?tc=1&yil=2024&ay=3 |Bearer tok1|key", _requests[1]);
        // The space in the sicil argument is percent-encoded as %20 in the query string.
        Assert.Equal("GET /LOGO_BULUT_PUANTAJ_SERVICE?sicilNo=S%207&yil=2024&ay=3 |Bearer tok1|key", _requests[2]);
    }

    [Fact]
    public async Task Dia_UsesApiKeyOnly_AndPersonnelListCarriesReaderColumns()
    {
        // The first row has a null SICIL and no IBAN. The second row has an IBAN but no SICIL. The
        // resulting columns are the union of the keys in first-seen order.
        _answer = _ => (200, """[{"TC":"11","ADI":"Ayşe","SOYADI":"Kaya","SICIL":null},{"TC":"22","ADI":"Can","SOYADI":"Ak","IBAN":"TR1"}]""");

        var table = await new DiaErpConnector(_baseUrl, "F1", "u", "p", "dia-key").GetPersonelListesiAsync();

        // A single request with no Authorization header, only the API key, and no token call.
        Assert.Equal("GET /DIA_PERSONEL_LISTE_SERVICE ||dia-key", _requests.Single());
        Assert.Equal(new[] { "TC", "ADI", "SOYADI", "SICIL", "IBAN", "AdSoyad" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(DBNull.Value, table.Rows[0]["SICIL"]);
        Assert.Equal(DBNull.Value, table.Rows[1]["SICIL"]);
        Assert.Equal((DBNull.Value, "TR1"), (table.Rows[0]["IBAN"], table.Rows[1]["IBAN"]));
        // AdSoyad is appended after the data columns and joins ADI and SOYADI with a space.
        Assert.Equal(new[] { "Ayşe Kaya", "Can Ak" }, table.Rows.Cast<DataRow>().Select(r => r["AdSoyad"]));
    }

    [Fact]
    public async Task LogoJHR_EmptyArrayGivesEmptyTable_AndNon2xxThrows()
    {
        // With an empty API key and secret, no X-Api-Key value is logged.
        var connector = new LogoJHRConnector(_baseUrl, "F1", "u", "p", "", "");

        // The default "[]" reply gives a table with no rows.
        var empty = await connector.GetKykTanimAsync();
        _answer = _ => (500, "hata");
        // A 500 reply surfaces as HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => connector.GetPuantajKesintileriAsync("2024", "12"));

        Assert.Equal(0, empty.Rows.Count);
        // Both requests are logged, the failing one included, with no token request before them.
        Assert.Equal(new[] { "GET /LOGO_JHR_KAZANC_KESINTI_SERVICE ||", "GET /LOGO_JHR_PUANTAJ_SERVICE?yil=2024&ay=12 ||" }, _requests);
    }
}
