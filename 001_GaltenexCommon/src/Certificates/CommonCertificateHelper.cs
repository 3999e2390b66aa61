/*
 * Loads an X509Certificate2 with a password from a file path or from raw bytes, and picks the
 * order of key storage flags by deployment. InitLocalFileCertificate returns null when the path is
 * null or empty or no file exists there. Otherwise it calls the path overload. Both
 * CreateX509Certificate2 overloads follow one pattern. For RTM they try default key storage first
 * and fall back to MachineKeySet on CryptographicException. For any other deployment they try
 * MachineKeySet first and then the default. An exception from the second attempt reaches the
 * caller.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Galtenex.Common.Certificates
{
    public static class CommonCertificateHelper
    {
        public static X509Certificate2 InitLocalFileCertificate(string path, string password, string deployment)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    // The string comparison is ordinal and case-sensitive, so "rtm" or a null
                    // deployment gets the non-RTM order, with MachineKeySet tried first.
                    return CreateX509Certificate2(path, password, deployment == "RTM");
                }
            }
            return null;
        }

        public static X509Certificate2 CreateX509Certificate2(string path, string password, bool isRtmDeployment)
        {
            if (isRtmDeployment)
            {
                try
                {
                    return new X509Certificate2(path, password);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return new X509Certificate2(path, password, X509KeyStorageFlags.MachineKeySet);
                }
            }
            else
            {
                try
                {
                    return new X509Certificate2(path, password, X509KeyStorageFlags.MachineKeySet);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return new X509Certificate2(path, password);
                }
            }
        }

        public static X509Certificate2 CreateX509Certificate2(byte[] rawData, string password, bool isRtmDeployment)
        {
            if (isRtmDeployment)
            {
                try
                {
                    return new X509Certificate2(rawData, password);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return new X509Certificate2(rawData, password, X509KeyStorageFlags.MachineKeySet);
                }
            }
            else
            {
                try
                {
                    return new X509Certificate2(rawData, password, X509KeyStorageFlags.MachineKeySet);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return new X509Certificate2(rawData, password);
                }
            }
        }
    }
}
