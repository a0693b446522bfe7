/*
 * Offers two static helpers for web traffic. One tells whether a URL points at one of two fixed
 * hosts. The other is a certificate validation callback that accepts a server only when no SSL
 * policy errors are reported, and logs every rejection.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LORRILIA.Core.Security
{
    public class Web
    {
        private const string DOWNLOAD_EVRITRA = "https://download.vendor.example";
        private const string FILE_DOWNLOAD_EVRITRA = "https://filedownload.vendor.example";

        private static readonly string[] EVRITRA_DOMAINS = { DOWNLOAD_EVRITRA, FILE_DOWNLOAD_EVRITRA };

        public static bool IsEvritraDomain(string url)
        {
            // Only scheme and host are compared, so any port, path or query passes. A relative or
            // malformed URL fails TryCreate and returns false.
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && EVRITRA_DOMAINS.Any(domain =>
                {
                    Uri trusted = new Uri(domain);
                    return uri.Scheme == trusted.Scheme
                        && string.Equals(uri.Host, trusted.Host, StringComparison.OrdinalIgnoreCase);
                });
        }

        public static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool result = sslPolicyErrors == SslPolicyErrors.None;
            if (!result)
            {
                Logger.GetInstance().Warn($"X509Certificate [{certificate.Subject}] Policy Error: '{sslPolicyErrors.ToString()}'");
            }
            return result;
        }
    }
}
