/*
 * Loads certificates from an embedded trust store; the store path is optional and defaults to
 * null.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Certificates
{
    public interface ICertificateService
    {
        Task<X509Certificate2Collection> GetCertificatesFromEmbeddedTrustStoreAsync(string privateTrustStorePath = null);
    }
}
