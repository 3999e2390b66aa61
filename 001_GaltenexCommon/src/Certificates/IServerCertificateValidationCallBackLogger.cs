/*
 * Contract for recording the arguments of a server certificate validation callback, with an
 * optional message prefix.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Galtenex.Common.Certificates
{
    public interface IServerCertificateValidationCallBackLogger
    {
        void Log(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, string messagePrefix = null);
    }
}
