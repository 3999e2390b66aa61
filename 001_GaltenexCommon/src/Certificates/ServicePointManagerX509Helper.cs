using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Galtenex.Common.Certificates
{
    public class ServicePointManagerX509Helper : IDisposable
    {
        private readonly IServerCertificateValidationCallBackLogger logger;

        /// <summary>
        /// Allowed policy error e.g. PolicyErrors.RemoteCertificateChainErrors
        /// </summary>
        public SslPolicyErrors AllowedSslPolicyErrors { get; set; } = SslPolicyErrors.None;

        /// <summary>
        /// Allowed certificate hash. Certificate.GetCertHashString()
        /// Hash must be uppercase (no separators)
        /// To get hash from handshake log add - Client handshake failed after 0.000 sec with status code 1 an attribute code 30:
        /// Message='Certificate hash mismatch. Received certificate with hash '154D7234B6321F5D3AE26D815F043FAB710E1286', expected '9A12AE10D9C977258A9AE5E8811275B36A71A51B'. 
        /// </summary>
        public string AllowedCertificateHash { get; set; }

        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; set; }

        public ServicePointManagerX509Helper(IServerCertificateValidationCallBackLogger logger)
        {
            this.logger = logger;
            ServicePointManager.ServerCertificateValidationCallback += TrustingCallBack;
        }

        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback -= TrustingCallBack;
        }

        private bool TrustingCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None) return true;
            logger?.Log(sender, certificate, chain, sslPolicyErrors);
            if (RemoteCertificateValidationCallback != null) return RemoteCertificateValidationCallback(sender, certificate, chain, sslPolicyErrors);
            if ((sslPolicyErrors & AllowedSslPolicyErrors) == sslPolicyErrors) return true;
            if (AllowedCertificateHash != null && string.Equals(AllowedCertificateHash, certificate?.GetCertHashString(), StringComparison.InvariantCultureIgnoreCase)) return true;
            return false;
        }
    }
}
