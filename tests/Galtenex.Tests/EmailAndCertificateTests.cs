/*
 * Tests e-mail sending and certificate handling. CommonEmailHelper sends to a netDumbster SMTP
 * server on a loopback port, and the raw data received is parsed back with MimeKit. xUnit builds a
 * new instance for each test, so each test gets its own server, which Dispose stops. Certificate
 * tests use throwaway self-signed RSA certificates: PFX loading, a hand-played SMTP exchange up to
 * STARTTLS to see whether the client goes on after an untrusted handshake, and the global
 * validation callback that ServicePointManagerX509Helper installs while it lives.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Galtenex.Common.Certificates;
using Galtenex.Common.Email;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace Galtenex.Tests
{
    public class EmailAndCertificateTests : IDisposable
    {
        /// <summary>
        /// A random port lets test servers run side by side.
        /// </summary>
        private readonly SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Fixes every argument except reply-to, body, markdown flag and attachments. The CSS
        /// string is what the HTML test expects to be inlined.
        /// </summary>
        private void Send(string replyTo, string body, bool useMarkdown, params NotificationAttachment[] attachments)
        {
            CommonEmailHelper.Send(replyTo, "lekar@example.cz", "Vysledky", body, useMarkdown, attachments, null, null, "system@example.cz", "Galtenex", "p { color: red; }",
                "127.0.0.1", server.Configuration.Port.ToString(), null, null, true, null, null, "DEV", null);
        }

        private MimeMessage Received(int index)
        {
            // Parses the raw message the server stored, so headers and parts can be checked.
            return MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(server.ReceivedEmail[index].Data)));
        }

        [Fact]
        public void PlainMessageIsSentOverSmtp()
        {
            Send(null, "Vysledky jsou hotove.", false);

            var message = Received(0);
            Assert.Equal("Vysledky", message.Subject);
            // The sender is shown with its display name in quotes.
            Assert.Equal("\"Galtenex\" <system@example.cz>", message.From.ToString());
            Assert.Equal("lekar@example.cz", message.To.ToString());
            // TrimEnd drops any line break that may end the body.
            Assert.Equal("Vysledky jsou hotove.", message.TextBody.TrimEnd());
            // A null reply-to adds no Reply-To header.
            Assert.Empty(message.ReplyTo);
        }

        [Fact]
        public void HtmlMessageGetsInlineStyleAttachmentAndReplyTo()
        {
            Send("sestra@example.cz", "<html><body><p>Vysledky</p></body></html>", true, new NotificationAttachment { FileName = "zprava.txt", Content = new byte[] { 65, 66 } });

            var message = Received(0);
            // The CSS rule is inlined: "p { color: red; }" becomes style="color: red" on the
            // paragraph.
            Assert.Contains("<p style=\"color: red\">Vysledky</p>", message.HtmlBody);
            // Exactly one attachment, kept as a MimePart with its file name.
            var attachment = Assert.IsType<MimePart>(Assert.Single(message.Attachments));
            Assert.Equal("zprava.txt", attachment.FileName);
            Assert.Equal("sestra@example.cz", message.ReplyTo.ToString());
        }

        [Fact]
        public void SystemMessageGoesToEachRecipient()
        {
            CommonEmailHelper.SendSystemMessage(new[] { "a@example.cz", "b@example.cz" }, "Hlaseni", "Text", "system@example.cz", "Galtenex", null,
                "127.0.0.1", server.Configuration.Port.ToString(), null, null, true, null, null, "DEV", null);

            // Each received message has exactly one To address, so each recipient gets a separate
            // message. Sorting removes any dependence on arrival order.
            Assert.Equal(new[] { "a@example.cz", "b@example.cz" }, server.ReceivedEmail.Select(x => x.ToAddresses.Single().Address).OrderBy(x => x));
            // With no host and port, sending is refused with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => CommonEmailHelper.SendSystemMessage(new[] { "a@example.cz" }, "Hlaseni", "Text", "system@example.cz", "Galtenex", null,
                null, null, null, null, true, null, null, "DEV", null));
        }

        private static X509Certificate2 CreateCertificate(string subject = "CN=Galtenex Test")
        {
            // Valid from yesterday to tomorrow, so the dates are current whenever the test runs.
            var request = new CertificateRequest(subject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        }

        [Fact]
        public void PfxIsLoadedFromFileAndBytes()
        {
            var certificate = CreateCertificate();
            byte[] pfx = certificate.Export(X509ContentType.Pfx, "heslo");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
            File.WriteAllBytes(path, pfx);

            // The same file loads for both the RTM and the DEV deployment.
            Assert.Equal(certificate.Thumbprint, CommonCertificateHelper.InitLocalFileCertificate(path, "heslo", "RTM").Thumbprint);
            Assert.Equal(certificate.Thumbprint, CommonCertificateHelper.InitLocalFileCertificate(path, "heslo", "DEV").Thumbprint);
            Assert.True(CommonCertificateHelper.CreateX509Certificate2(pfx, "heslo", true).HasPrivateKey);
            Assert.True(CommonCertificateHelper.CreateX509Certificate2(pfx, "heslo", false).HasPrivateKey);
            // A missing file gives null, not an exception.
            Assert.Null(CommonCertificateHelper.InitLocalFileCertificate(path + ".chybi", "heslo", "RTM"));
            // A wrong password throws.
            Assert.Throws<CryptographicException>(() => CommonCertificateHelper.CreateX509Certificate2(pfx, "spatne", true));
        }

        /// <summary>
        /// Counts how often validation is logged.
        /// </summary>
        private class CountingLogger : IServerCertificateValidationCallBackLogger
        {
            public int Count;

            public void Log(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, string messagePrefix = null)
            {
                Count++;
            }
        }

        /// <summary>
        /// Plays the server side of SMTP by hand: a 220 greeting, then reading EHLO, offering
        /// STARTTLS, reading the command, and a TLS handshake with an untrusted self-signed
        /// certificate. It returns true only when the client sends a line over TLS after the
        /// handshake.
        /// </summary>
        private static bool ClientGoesOnOverTls(string user, string clientCertificatePath, string deployment)
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var handshake = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 test");
                    reader.ReadLine();
                    writer.WriteLine("250-test");
                    writer.WriteLine("250 STARTTLS");
                    reader.ReadLine();
                    writer.WriteLine("220 go");
                    try
                    {
                        var ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(CreateCertificate());
                        // Any line arriving over TLS means the client went on after the handshake.
                        return new StreamReader(ssl).ReadLine() != null;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            });
            // Send must fail in every case, since the scripted server never finishes the exchange.
            Assert.ThrowsAny<Exception>(() => CommonEmailHelper.Send(null, "lekar@example.cz", "Vysledky", "Text", false, new NotificationAttachment[0], null, null, "system@example.cz", "Galtenex", null,
                "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), user, "heslo", false, clientCertificatePath, "heslo", deployment, new CountingLogger()));
            listener.Stop();
            // Waits for the server side and returns whether the client went on over TLS.
            return handshake.Result;
        }

        [Fact]
        public void InvalidServerCertificateIsRefused()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
            File.WriteAllBytes(path, CreateCertificate("CN=Postak").Export(X509ContentType.Pfx, "heslo"));

            // Logged in with a user and password, the client must not go on over TLS.
            Assert.False(ClientGoesOnOverTls("uzivatel", null, "IXRENO"));
            // With a client certificate under DEV, it must not go on either.
            Assert.False(ClientGoesOnOverTls(null, path, "DEV"));
        }

        [Fact]
        public void ServerCertificateIsAcceptedByRuleWhileHelperLives()
        {
            var certificate = CreateCertificate();
            var logger = new CountingLogger();
            // While the helper lives, its callback is the process-wide validator.
            using (var helper = new ServicePointManagerX509Helper(logger))
            {
                var callback = ServicePointManager.ServerCertificateValidationCallback;

                // With no errors, the certificate is accepted.
                Assert.True(callback(this, certificate, null, SslPolicyErrors.None));
                Assert.False(callback(this, certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
                // Allowed errors are accepted; other errors still are not.
                helper.AllowedSslPolicyErrors = SslPolicyErrors.RemoteCertificateChainErrors;
                Assert.True(callback(this, certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
                Assert.False(callback(this, certificate, null, SslPolicyErrors.RemoteCertificateNameMismatch));
                // A matching lower-case hash accepts the certificate despite a name mismatch.
                helper.AllowedCertificateHash = certificate.GetCertHashString().ToLower();
                Assert.True(callback(this, certificate, null, SslPolicyErrors.RemoteCertificateNameMismatch));
                // A custom callback that returns false wins even over allowed errors.
                helper.RemoteCertificateValidationCallback = (sender, cert, chain, errors) => false;
                Assert.False(callback(this, certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
                // Of the six calls above, five reach the logger.
                Assert.Equal(5, logger.Count);
            }
            // Disposing the helper clears the global callback.
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);
        }
    }
}
