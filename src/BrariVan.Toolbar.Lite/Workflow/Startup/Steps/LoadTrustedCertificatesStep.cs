/*
 * Adds the certificates read from the embedded trust store to the server certificate validator's
 * ExtraTrustStore. The read is awaited and nothing is caught, so a failed read faults the step and
 * no certificate is added. Report is null, so this step supplies no progress status.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Certificates;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class LoadTrustedCertificatesStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadTrustedCertificatesStep>();
        private readonly ICertificateService _certificateService;
        private readonly IServerCertificateValidator _serverCertificateValidator;

        public LoadTrustedCertificatesStep(ICertificateService certificateService, IServerCertificateValidator serverCertificateValidator)
        {
            _certificateService = certificateService;
            _serverCertificateValidator = serverCertificateValidator;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            var certCollection = await _certificateService.GetCertificatesFromEmbeddedTrustStoreAsync();
            // AddRange appends the whole collection to whatever ExtraTrustStore already holds.
            // Running the step a second time therefore adds the same certificates again, unless
            // that store itself drops repeats.
            _serverCertificateValidator.ExtraTrustStore.AddRange(certCollection);
        }

        public string Description => "Load trusted certificates from embedded trusted store.";

        public IProgressStatus Report => null;
    }
}
