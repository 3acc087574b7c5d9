using Common.Logging;
using System.Security.Cryptography.X509Certificates;
using BrariVan.Toolbar.Foundation;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Certificates;

namespace BrariVan.Toolbar.Foundation.Model.Certificates
{
    /// <summary>
    ///     Service is responsible for certificates storing and management.
    /// </summary>
    public sealed class CertificateService : ICertificateService
    {
        /// <summary>
        /// Name of the embedded resource that holds the built-in trust store.
        /// </summary>
        private const string ResourceFilePath = "Certificates.EmbeddedTrustStore.sst";

        private static readonly ILog Log = LogManager.GetLogger<CertificateService>();

        /// <summary>
        /// Gets certificates from the embedded trust store resource, or from specified file instead if <paramref name="privateTrustStorePath"/> is defined.
        /// </summary>
        /// <param name="privateTrustStorePath">private truststore location</param>
        public Task<X509Certificate2Collection> GetCertificatesFromEmbeddedTrustStoreAsync(string privateTrustStorePath)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                var certificates = new X509Certificate2Collection();

                // A non-empty path replaces the embedded store entirely; the two are never merged.
                if (!string.IsNullOrEmpty(privateTrustStorePath))
                {
                    // Logged as a warning so that running with a non-default trust source shows up
                    // in the logs.
                    Log.WarnFormat("Option 'PrivateTrustStorePath' is specified. Reading certificates from store '{0}'.", privateTrustStorePath);

                    certificates.Import(privateTrustStorePath);
                }
                else
                {
                    Log.InfoFormat("Reading certificates from the embedded trust store.");

                    // If private truststore is not defined then fallback to embedded trust store
                    certificates.Import(EmbeddedResourceHelper.GetFileBytes(ResourceFilePath, true));
                }
                return certificates;
            });
        }
    }
}
