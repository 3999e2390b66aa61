/*
 * Sends email through System.Net.Mail: SendSystemMessage calls Send once per recipient, and Send
 * gets an SmtpClient from CreateSmtpClient, builds a MailMessage with plain or CSS-inlined HTML
 * body, attachments and reply-to addresses, then sends it. CreateSmtpClient stores any loaded
 * client certificate in the thread-static myActualCertificate, and Send reads it to choose a send
 * path. Two of the paths take a lock, record the sending thread's id in a shared field and install
 * a server-certificate validation callback through ServicePointManagerX509Helper. Both of those
 * paths clear the id and certificate in a finally block.
 */
using Galtenex.Common.Certificates;
using PreMailer.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Galtenex.Common.Email
{
    public static class CommonEmailHelper
    {
        /// <summary>
        /// Each thread has its own value, so a certificate set by CreateSmtpClient is seen by Send
        /// and CustomCertificateValidation only on that same thread. After a plain send it stays
        /// set until the next CreateSmtpClient call on the thread overwrites it.
        /// </summary>
        [ThreadStatic]
        static X509Certificate2 myActualCertificate;
        /// <summary>
        /// Shared by all threads and written only under myCustomCertificateLocker: it holds the id
        /// of the thread currently inside a locked send, and 0 otherwise, which matches no managed
        /// thread.
        /// </summary>
        static int myCustomCertificateThreadId;

        /// <summary>
        /// Each recipient gets its own Send call and its own SmtpClient, with no attachments,
        /// plain-text body and no reply-to. An exception for one recipient stops the loop, so later
        /// recipients are not sent to.
        /// </summary>
        public static void SendSystemMessage(IEnumerable<string> recipients, string subject, string body, string smtpFrom, string smtpFromName, string styleSheet, string smtpServerUrl, string smtpPort, string smtpUser, string smtpPassword, bool noSSL, string smtpCertifikace, string smtpCertifikatePassword, string deployment, IServerCertificateValidationCallBackLogger serverCertificateValidationCallBackLogger)
        {
            foreach (var to in recipients)
            {
                Send(null, to, subject, body, false, new List<NotificationAttachment>(), null, null, smtpFrom, smtpFromName, styleSheet, smtpServerUrl, smtpPort, smtpUser, smtpPassword, noSSL, smtpCertifikace, smtpCertifikatePassword, deployment, serverCertificateValidationCallBackLogger);
            }
        }

        public static void Send(string replyTo, string to, string subject, string body, bool useMarkdown, IEnumerable<NotificationAttachment> attachments, string spolecnostSenderEmail, string spolecnostSenderName, string smtpFrom, string smtpFromName, string styleSheet, string smtpServerUrl, string smtpPort, string smtpUser, string smtpPassword, bool noSSL, string smtpCertifikace, string smtpCertifikatePassword, string deployment, IServerCertificateValidationCallBackLogger serverCertificateValidationCallBackLogger)
        {
            using (SmtpClient client = CreateSmtpClient(smtpServerUrl, smtpPort, smtpUser, smtpPassword, noSSL, smtpCertifikace, smtpCertifikatePassword, deployment))
            {
                // A blank company sender name falls back to the configured name; the From address
                // is always smtpFrom, so for example "Sales" paired with smtpFrom keeps the
                // server's mailbox but shows "Sales".
                string spolecnostSenderNameToUse = string.IsNullOrWhiteSpace(spolecnostSenderName) ? smtpFromName : spolecnostSenderName;
                using (MailMessage mail = new MailMessage(new MailAddress(smtpFrom, spolecnostSenderNameToUse), new MailAddress(to)))
                {
                    // The company address goes into the reply-to list first, so the later replyTo
                    // check can skip it when both name the same address.
                    if (!string.IsNullOrWhiteSpace(spolecnostSenderEmail))
                    {
                        mail.ReplyToList.Add(new MailAddress(spolecnostSenderEmail));
                    }
                    mail.Subject = subject;
                    // With useMarkdown the body is treated as HTML: PreMailer moves the styleSheet
                    // rules into inline style attributes, keeping style elements, and the message
                    // is marked as HTML.
                    if (useMarkdown)
                    {
                        var premailer = PreMailer.Net.PreMailer.MoveCssInline(body, false, null, styleSheet);
                        var htmlBody = premailer.Html;
                        mail.Body = htmlBody;
                        mail.IsBodyHtml = true;
                    }
                    else
                    {
                        mail.Body = body;
                    }
                    // Each attachment wraps its Content bytes in a new MemoryStream; a null
                    // Content fails here, before anything is sent.
                    foreach (var attachment in attachments)
                    {
                        mail.Attachments.Add(new Attachment(new MemoryStream(attachment.Content), attachment.FileName));
                    }

                    try
                    {
                        // Contains compares MailAddress values, so a replyTo equal to the company
                        // sender email is not added twice.
                        if (!string.IsNullOrEmpty(replyTo))
                        {
                            if (!mail.ReplyToList.Contains(new MailAddress(replyTo)))
                            {
                                mail.ReplyToList.Add(replyTo);
                            }
                        }
                        // For these deployment names with no certificate loaded on this thread,
                        // the server certificate is accepted only if it has no SSL policy errors,
                        // and every check is logged. With a certificate loaded, control falls
                        // through to the checks below.
                        if (deployment == "IXRENO" || deployment == "ZZD2" || deployment == "ZZMT" || deployment == "ZZMS")
                        {
                            if (myActualCertificate == null)
                            {
                                // The lock serialises these sends because
                                // myCustomCertificateThreadId is a single shared field that the
                                // callback compares against.
                                lock (myCustomCertificateLocker)
                                {
                                    myCustomCertificateThreadId = Thread.CurrentThread.ManagedThreadId;
                                    using (ServicePointManagerX509Helper helper = new ServicePointManagerX509Helper(serverCertificateValidationCallBackLogger))
                                    {
                                        helper.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => CustomIXRENOCertificateValidation(sender, certificate, chain, sslPolicyErrors, serverCertificateValidationCallBackLogger);
                                        try
                                        {
                                            client.Send(mail);
                                        }
                                        finally
                                        {
                                            myCustomCertificateThreadId = 0;
                                            myActualCertificate = null;
                                        }
                                    }
                                }
                                // Returning here skips the other send paths; the outer finally
                                // still disposes the attachments.
                                return;
                            }
                        }
                        // Only a loaded certificate whose subject contains the marker routes
                        // through CustomCertificateValidation; any other certificate, or none,
                        // uses a plain send with default validation.
                        if (myActualCertificate != null && myActualCertificate.Subject.Contains("CN=Postak"))
                        {
                            lock (myCustomCertificateLocker)
                            {
                                myCustomCertificateThreadId = Thread.CurrentThread.ManagedThreadId;
                                using (ServicePointManagerX509Helper helper = new ServicePointManagerX509Helper(serverCertificateValidationCallBackLogger))
                                {
                                    helper.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => CustomCertificateValidation(sender, certificate, chain, sslPolicyErrors, serverCertificateValidationCallBackLogger);
                                    try
                                    {
                                        client.Send(mail);
                                    }
                                    finally
                                    {
                                        myCustomCertificateThreadId = 0;
                                        myActualCertificate = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            client.Send(mail);
                        }

                    }
                    finally
                    {
                        // Disposing each Attachment also closes the MemoryStream created for it.
                        if (mail?.Attachments != null)
                        {
                            foreach (var attachment in mail.Attachments)
                            {
                                attachment.Dispose();
                            }
                        }
                    }
                }
            }
        }

        private static SmtpClient CreateSmtpClient(string smtpServerUrl, string smtpPort, string smtpUser, string smtpPassword, bool noSSL, string smtpCertifikace, string smtpCertifikatePassword, string deployment)
        {
            // An empty server address fails before any client is created; the message tells the
            // user that SMTP configuration is missing on the server.
            if (string.IsNullOrEmpty(smtpServerUrl))
            {
                throw new InvalidOperationException("Chybí konfigurace SMTP na serveru. Kontaktuje podporu.");
            }
            var client = new SmtpClient(smtpServerUrl);
            int port;
            // A port that does not parse, such as null or "abc", leaves the SmtpClient default
            // port; "587" sets 587.
            if (int.TryParse(smtpPort, out port))
            {
                client.Port = port;
            }
            // Credentials are set only when a user name is given; SSL then follows the noSSL flag,
            // and without a user SSL stays off unless a certificate is loaded.
            if (!string.IsNullOrEmpty(smtpUser))
            {
                client.Credentials = new NetworkCredential(smtpUser, smtpPassword);
                if (!noSSL)
                {
                    client.EnableSsl = true;
                }
            }
            // The result replaces this thread's certificate on every call, null included. A loaded
            // certificate is added as a client certificate and forces SSL even when noSSL is true.
            myActualCertificate = CommonCertificateHelper.InitLocalFileCertificate(smtpCertifikace, smtpCertifikatePassword, deployment);
            if (myActualCertificate != null)
            {
                client.ClientCertificates.Add(myActualCertificate);
                client.EnableSsl = true;
            }

            return client;
        }



        /// <summary>
        /// Guards the two locked send paths in Send.
        /// </summary>
        static object myCustomCertificateLocker = new object();

        /// <summary>
        /// An error-free server certificate is accepted at once without logging. Otherwise
        /// acceptance is considered only on the thread recorded as sending, and any other thread
        /// gets false.
        /// </summary>
        private static bool CustomCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, IServerCertificateValidationCallBackLogger serverCertificateValidationCallBackLogger)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            if (Thread.CurrentThread.ManagedThreadId == myCustomCertificateThreadId)
            {
                // A marker subject rejects the server certificate; any other subject accepts only
                // a server certificate equal to the loaded one. An exception from the logger, or a
                // null certificate on this thread, also yields false.
                try
                {
                    serverCertificateValidationCallBackLogger.Log(sender, certificate, chain, sslPolicyErrors, "CommonEmailHelper.CustomCertificateValidation");
                    if (myActualCertificate.Subject.Contains("CN=Postak"))
                    {
                        return false;
                    }
                    else
                    {
                        return certificate.Equals(myActualCertificate);
                    }
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Logs every call and accepts only certificates with no SSL policy errors, without
        /// checking the calling thread.
        /// </summary>
        private static bool CustomIXRENOCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, IServerCertificateValidationCallBackLogger serverCertificateValidationCallBackLogger)
        {
            serverCertificateValidationCallBackLogger.Log(sender, certificate, chain, sslPolicyErrors, "CommonEmailHelper.CustomIXRENOCertificateValidation");

            return sslPolicyErrors == SslPolicyErrors.None;
        }



    }

    /// <summary>
    /// One file for Send: FileName becomes the attachment name and Content its bytes.
    /// </summary>
    [Serializable]
    public class NotificationAttachment
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }

}
