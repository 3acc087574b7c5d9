/*
 * Returns info on the currently connected certificate.
 */
namespace BrariVan.Toolbar.DataAccess.Certificates
{
    public interface IConnectedCertificateProvider
    {
        ICertificateInfo GetConnectedCertificate();
    }
}
