/*
 * Checks the SMTP service against a small SMTP server run in-process on the loopback interface,
 * and checks when the service says it can send. ServeOneAsync starts before SendAsync, so it is
 * already waiting to accept when the client connects. The test then awaits it to get the
 * recipients and the message text the server received.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvvaTix.Erp.Jalraria.Application.Email;

namespace EvvaTix.Erp.Jalraria.Tests.Application;

public class SmtpEmailServiceTests
{
    /// <summary>A one-message SMTP listener on 127.0.0.1: records recipients and the DATA text.</summary>
    private static async Task<(List<string> Rcpt, string Data)> ServeOneAsync(TcpListener listener)
    {
        // Serves exactly one connection on a listener the caller has already started. It returns
        // when the client sends QUIT or closes the stream.
        using var client = await listener.AcceptTcpClientAsync();
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream, Encoding.ASCII);
        using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        var rcpt = new List<string>();
        var data = new StringBuilder();
        await writer.WriteLineAsync("220 test");
        while (await reader.ReadLineAsync() is { } line)
        {
            var cmd = line.ToUpperInvariant();
            // Takes everything after the eight-character "RCPT TO:" prefix and strips angle
            // brackets and spaces, so only the bare address is recorded.
            if (cmd.StartsWith("RCPT TO:")) rcpt.Add(line[8..].Trim('<', '>', ' '));
            if (cmd == "DATA")
            {
                // After the 354 reply, the inner loop collects message lines until the lone dot
                // that ends DATA. The dot line itself is not stored.
                await writer.WriteLineAsync("354 go");
                while (await reader.ReadLineAsync() is { } d && d != ".") data.AppendLine(d);
            }
            if (cmd == "QUIT") { await writer.WriteLineAsync("221 bye"); break; }
            // Every other command gets 250. The DATA command gets its 250 only once message text
            // has been collected, which is after the terminating dot.
            if (cmd != "DATA" || data.Length > 0) await writer.WriteLineAsync("250 ok");
        }
        return (rcpt, data.ToString());
    }

    [Fact]
    public async Task SendsMessageWithAttachmentAndCc()
    {
        // Port 0 lets the operating system pick a free port, which is read back from LocalEndpoint
        // for the settings.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Not awaited here, so the server task runs while the service connects and sends.
        var server = ServeOneAsync(listener);
        var settings = new SmtpSettings
        {
            Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port,
            UseSsl = false, From = "kestakip@test.local"
        };
        var message = new EmailMessage { To = "a@test.local,b@test.local", Cc = "c@test.local", Subject = "Hata", Body = "gövde" };
        message.Attachments.Add(new EmailAttachment("log.txt", Encoding.UTF8.GetBytes("içerik"), "text/plain"));

        await new SmtpEmailService(settings).SendAsync(message);
        var (rcpt, data) = await server;
        listener.Stop();

        // Each address in the comma-separated To list and the Cc address becomes its own RCPT
        // command, in that order.
        Assert.Equal(new[] { "a@test.local", "b@test.local", "c@test.local" }, rcpt);
        Assert.Contains("log.txt", data);
        Assert.Contains("Cc: c@test.local", data);
    }

    /// <summary>
    /// CanSend is false when Host is whitespace only or From is empty. Port and SSL are left at
    /// their defaults in all three rows.
    /// </summary>
    [Theory]
    [InlineData(" ", "a@test.local", false)]
    [InlineData("smtp.test.local", "", false)]
    [InlineData("smtp.test.local", "a@test.local", true)]
    public void CanSendNeedsHostAndFrom(string host, string from, bool expected)
        => Assert.Equal(expected, new SmtpEmailService(new SmtpSettings { Host = host, From = from }).CanSend);
}
