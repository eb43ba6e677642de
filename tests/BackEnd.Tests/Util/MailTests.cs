/*
 * Sends mail with a CSV attachment two ways and checks what arrives. The first test points
 * SES_OUTBOX_DIR at a fresh temporary folder and calls Email.SendEmail twice. It then loads every
 * .eml file written there and checks the recipients, the subject and the decoded CSV bytes. The
 * second test runs EmailSmtp.SendEmail against an in-process loopback server that refuses
 * everything except EHLO and STARTTLS until the TLS handshake is done, so a message can only
 * arrive encrypted. Both tests restore the process-wide setting they change in a finally block.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MimeKit;
using Util.DTO;
using Util.Email;

namespace BackEnd.Tests.Util
{
    // Job 14: mail with a CSV attachment, through the SES stand-in's outbox and through SMTP with STARTTLS.
    // One collection: these tests set process-wide state (SES_OUTBOX_DIR, the certificate callback).
    [Collection("Mail")]
    public class MailTests
    {
        /// <summary>
        /// Bounds both the client send and the server's life, since the server's
        /// CancellationTokenSource uses the same span, so a stalled exchange fails instead of
        /// hanging the run.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Each call builds its own CSV stream from the table, so two sends in one test do not
        /// share one stream.
        /// </summary>
        static EmailDto Mail(string to, SmtpConfigDto smtp) => new EmailDto
        {
            FromEmail = "portal@x.com",
            ToEmail = to,
            Subject = "Relatório diário",
            Body = "<p>Segue</p>",
            SmtpConfig = smtp,
            Attachment = new List<EmailAttachmentDto>
            {
                new EmailAttachmentDto { FileName = "Data", FileType = "csv", StreamAttachment = CsvFileConvert.GetCsvToStream(TableConvertTests.Table()) }
            }
        };

        /// <summary>
        /// Recipients must match in the order given, and the first MIME part attachment must decode
        /// back to exactly the CSV bytes, whatever transfer encoding was used.
        /// </summary>
        static void AssertMail(MimeMessage message, params string[] to)
        {
            Assert.Equal(to, message.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("Relatório diário", message.Subject);
            var csv = message.Attachments.OfType<MimePart>().First();
            Assert.Equal("Data.csv", csv.FileName);
            var content = new MemoryStream();
            // DecodeTo undoes the part's Content-Transfer-Encoding, so the comparison is against
            // raw bytes.
            csv.Content.DecodeTo(content);
            Assert.Equal(CsvFileConvert.GetCsvToStream(TableConvertTests.Table()).ToArray(), content.ToArray());
        }

        [Fact]
        public void SendEmail_ThroughSes_WritesEmlWithEveryRecipientAndTheCsv()
        {
            // A fresh folder per run means the *.eml search below sees only this test's two
            // messages.
            string outbox = Directory.CreateTempSubdirectory("ses-outbox-").FullName;
            string previous = Environment.GetEnvironmentVariable("SES_OUTBOX_DIR");
            Environment.SetEnvironmentVariable("SES_OUTBOX_DIR", outbox);
            try
            {
                // A config with an Email but no host still takes the SES route, and the
                // ';'-separated list must come out as two mailboxes in that order.
                Assert.True(Email.SendEmail(Mail("ba@x.com;a@x.com", new SmtpConfigDto { Email = "reports@group-mail.example" })));
                // No SMTP settings at all also goes through SES; empty list entries are skipped.
                Assert.True(Email.SendEmail(Mail("c@x.com;;d@x.com;", null)));
                var sent = Directory.GetFiles(outbox, "*.eml").Select(file => MimeMessage.Load(file)).OrderBy(m => m.To.Mailboxes.First().Address).ToList();
                Assert.Equal(2, sent.Count);
                AssertMail(sent[0], "ba@x.com", "a@x.com");
                AssertMail(sent[1], "c@x.com", "d@x.com");
                // AssertMail only inspects the first attachment, so this confirms there is no
                // extra part.
                Assert.All(sent, m => Assert.Single(m.Attachments));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SES_OUTBOX_DIR", previous);
                // Recursive delete removes the written .eml files along with the folder.
                Directory.Delete(outbox, true);
            }
        }

        [Fact]
        public async Task EmailSmtp_SendsOverStartTlsWithTheCsv()
        {
            // The server starts listening in its constructor, so Port is valid before the client
            // connects.
            using var server = new StartTlsSmtpServer();
#pragma warning disable SYSLIB0014 // System.Net.Mail still takes its certificate check from ServicePointManager.
            var previous = ServicePointManager.ServerCertificateValidationCallback;
            // Accepts only the server's own self-signed certificate, matched by its SHA-1 hash
            // string, so any other certificate fails the handshake.
            ServicePointManager.ServerCertificateValidationCallback = (_, cert, _, _) => cert?.GetCertHashString() == server.Certificate.GetCertHashString();
            try
            {
                var smtp = new SmtpConfigDto { Smtp = "127.0.0.1", Port = server.Port, Email = "portal@x.com", Password = "secret" };
                // A trailing ';' and a PDF, which is neither Excel nor CSV, are sent as well.
                var mail = Mail("ba@x.com;a@x.com;", smtp);
                mail.Attachment.Add(new EmailAttachmentDto { FileName = "Report", FileType = "pdf", StreamAttachment = new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4")) });
                // EmailSmtp.SendEmail is synchronous, so it runs on the thread pool, and WaitAsync
                // turns a hang into a TimeoutException after Wait.
                Assert.True(await Task.Run(() => EmailSmtp.SendEmail(mail)).WaitAsync(Wait));
                // Received completes only after the server has read the terminating '.' line and
                // replied 250.
                var received = await server.Received.WaitAsync(Wait);
                AssertMail(received, "ba@x.com", "a@x.com");
                // Both parts must be present, in the order they were added: the CSV first, then
                // the PDF.
                Assert.Equal(new[] { "Data.csv", "Report.pdf" }, received.Attachments.OfType<MimePart>().Select(p => p.FileName));
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = previous;
            }
#pragma warning restore SYSLIB0014
        }

        /// <summary>One-message SMTP server on loopback that refuses mail until STARTTLS (self-signed certificate).</summary>
        sealed class StartTlsSmtpServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS choose a free port, which Port reads back from LocalEndpoint.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Starts counting at construction; when it fires, pending accepts and reads are
            /// cancelled and Received faults.
            /// </summary>
            readonly CancellationTokenSource timeout = new CancellationTokenSource(Wait);

            public StartTlsSmtpServer()
            {
                using var rsa = RSA.Create(2048);
                var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
                // Round-trips through PFX so the stored certificate carries its own private key,
                // independent of rsa and cert, which are disposed when the constructor ends.
                Certificate = X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
                listener.Start();
                // Serving begins at once in the background; Received is the task for that single
                // conversation.
                Received = Serve(timeout.Token);
            }

            public X509Certificate2 Certificate { get; }
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
            public Task<MimeMessage> Received { get; }

            async Task<MimeMessage> Serve(CancellationToken ct)
            {
                // Accepts one client only; the method returns after the first DATA, so a second
                // connection is never served.
                using var client = await listener.AcceptTcpClientAsync(ct);
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                // The lambda captures the variable stream, so after STARTTLS reassigns it, replies
                // go out encrypted.
                async Task Reply(string text) => await stream.WriteAsync(Encoding.ASCII.GetBytes(text + "\r\n"), ct);

                await Reply("220 localhost ESMTP");
                while (true)
                {
                    string line = await reader.ReadLineAsync(ct) ?? throw new EndOfStreamException("client closed before DATA");
                    string command = line.Split(' ')[0].ToUpperInvariant();
                    // Re-evaluated for every command, so one loop serves both the plain and the
                    // encrypted phase.
                    bool tls = stream is SslStream;
                    if (command == "EHLO")
                    {
                        await Reply(tls ? "250 localhost" : "250-localhost\r\n250 STARTTLS");
                    }
                    else if (command == "STARTTLS")
                    {
                        await Reply("220 ready");
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions { ServerCertificate = Certificate }, ct);
                        stream = ssl;
                        // The old reader reads the plaintext stream and may hold buffered bytes,
                        // so it is replaced along with the stream.
                        reader = new StreamReader(ssl, Encoding.ASCII);
                    }
                    else if (!tls)
                    {
                        // Any command other than EHLO and STARTTLS on the plain connection gets
                        // 530, so the test fails unless the client upgraded.
                        await Reply("530 STARTTLS first");
                    }
                    else if (command == "DATA")
                    {
                        await Reply("354 end with .");
                        var data = new StringBuilder();
                        while ((line = await reader.ReadLineAsync(ct)) != ".")
                        {
                            // Undoes SMTP dot-stuffing: a leading '.' added by the client is
                            // dropped, and lines are rejoined with CRLF.
                            data.Append(line.StartsWith('.') ? line[1..] : line).Append("\r\n");
                        }
                        await Reply("250 queued");
                        return MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(data.ToString())));
                    }
                    else
                    {
                        // MAIL, RCPT and any other command after TLS are simply acknowledged.
                        await Reply("250 ok");
                    }
                }
            }

            public void Dispose()
            {
                // Cancel first so a pending accept or read ends, then stop the listener to free
                // the port.
                timeout.Cancel();
                listener.Stop();
            }
        }
    }
}
