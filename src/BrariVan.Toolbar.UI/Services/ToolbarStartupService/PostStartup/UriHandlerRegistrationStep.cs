/*
 * Post-startup step that registers the URI handler synchronously, logs any exception instead of
 * letting it escape, and always returns a completed task.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.UI.Services.UriHandling;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
    internal class UriHandlerRegistrationStep : IPostStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<UriHandlerRegistrationStep>();
        private readonly IUriHandlerRegistrationService _uriHandlerRegistrationService;

        public UriHandlerRegistrationStep(IUriHandlerRegistrationService uriHandlerRegistrationService)
        {
            _uriHandlerRegistrationService = uriHandlerRegistrationService;
        }

        public Task Perform(StartupContext startupContext)
        {
            try
            {
                // Registration runs on the calling thread before the completed task is returned,
                // so the step ends only after it has finished or failed.
                _uriHandlerRegistrationService.RegisterUriHandler();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("An exception occurred while registering uri handler", ex);
            }

            return TaskHelper.CompletedTask;
        }
    }
}
