/*
 * Startup step that reports the SSO status, asks the SAML complementer to enrich the current
 * toolbar session, and stores the result through the context writer. Any failure is logged and
 * swallowed, so startup goes on even when SAML cannot be complemented.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    public class ComplementSamlStep : IStartupStep
    {
        public string Description { get; } = "Complement SAML";

        private static readonly ILog Log = LogManager.GetLogger<ComplementSamlStep>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly ISamlComplementer _samlComplementer;

        public ComplementSamlStep(IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter, ISamlComplementer samlComplementer)
        {
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            _samlComplementer = samlComplementer;
        }

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(Foundation.Model.ProgressStatus.EstablishingSso);

            try
            {
                // Uses the session as it stands when this step runs, so whatever sets it must run
                // earlier. The call cannot be cancelled.
                var samlComplementedSession = await _samlComplementer.Complement(_toolbarContext.Session, System.Threading.CancellationToken.None);
                // Reached only when Complement succeeds, so a failure leaves the stored SAML
                // unchanged.
                _toolbarContextWriter.UpdateSaml(samlComplementedSession);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to perform ComplementSamlStep", ex);
            }
        }
    }
}
