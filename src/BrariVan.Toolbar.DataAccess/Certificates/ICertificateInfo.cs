/*
 * Issuer and thumbprint that identify a certificate.
 */
namespace BrariVan.Toolbar.DataAccess.Certificates
{
    public interface ICertificateInfo
    {
        string Issuer { get; }
        string Thumbprint { get; }
    }
}
