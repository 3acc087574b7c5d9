using System.Security.Cryptography.X509Certificates;

namespace BrariVan.Toolbar.DataAccess.Certificates
{
    /// <summary>
    /// Issuer and thumbprint of a server certificate, taken when the connection was validated.
    /// </summary>
    public class CertificateInfo : ICertificateInfo
    {
        public CertificateInfo(X509Certificate certificate)
        {
            Issuer = certificate.Issuer;
            Thumbprint = new X509Certificate2(certificate).Thumbprint;
        }

        public string Issuer { get; }

        public string Thumbprint { get; }

        public override string ToString()
        {
            return $"Issuer: {Issuer}, Thumbprint: {Thumbprint}";
        }
    }
}
