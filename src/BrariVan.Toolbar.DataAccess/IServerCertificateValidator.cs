/*
 * Validates server certificates with a callback matching RemoteCertificateValidationCallback's
 * signature, alongside an extra certificate store.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace BrariVan.Toolbar.DataAccess
{
    public interface IServerCertificateValidator
    {
        X509Certificate2Collection ExtraTrustStore { get; }

        bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
    }
}
