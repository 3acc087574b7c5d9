/*
 * Keeps the saved list of applications to restore matched to what is currently running. Once
 * StartListening hooks the repository event, each state change rebuilds the list from all running
 * applications. It keeps those that pass ApplicationShouldBePersisted and writes their keys into
 * ToolbarSettings.ApplicationsToRestore. Changes during shutdown or session invalidation are
 * ignored, so the list saved before then stays.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services
{
    [ManualRegistration]
    internal sealed class PersistRunningAppListService: IPersistRunningAppListService
    {
        private static readonly ILog Log = LogManager.GetLogger<PersistRunningAppListService>();

        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly Func<ISettingsProvider> _settingsProviderFactory;
        private readonly IToolbarContext _toolbarContext;

        public PersistRunningAppListService(IRunningApplicationRepository runningApplicationRepository,
            Func<ISettingsProvider> settingsProviderFactory, IToolbarContext toolbarContext)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _settingsProviderFactory = settingsProviderFactory;
            _toolbarContext = toolbarContext;
        }

        public void StartListening()
        {
            // Each call adds another handler, and this class never removes one.
            _runningApplicationRepository.RunningApplicationStateChanged += RunningApplicationRepositoryOnRunningApplicationStateChanged;
        }

        /// <summary>
        /// The event arguments are not used. The whole list is rebuilt from the repository each
        /// time, so the saved value is replaced, not merged.
        /// </summary>
        private async void RunningApplicationRepositoryOnRunningApplicationStateChanged(IApplicationRunningState applicationRunningState, ApplicationStateChangedArgs applicationState)
        {
            // Apps closing during shutdown or invalidation would otherwise empty the list that is
            // meant to be restored.
            if (_toolbarContext.IsShuttingDown || _toolbarContext.IsSessionInvalidating)
            {
                return;
            }

            var runningApps = _runningApplicationRepository.GetRunningApplications()
                .Where(ApplicationShouldBePersisted)
                .Select(x => x.ApplicationKey)
                .ToArray();
            if (runningApps.Length > 0)
            {
                Log.InfoFormat("Updating applications to restore list: {0}", string.Join(", ", runningApps));
            }
            else
            {
                Log.Info("No applications to restore is detected after applying filter");
            }

            // A fresh settings provider is taken from the factory for each update. An empty array
            // is still written, which clears the restore list.
            await _settingsProviderFactory().UpdateSettings<ToolbarSettings>(x =>
            {
                x.ApplicationsToRestore = runningApps;
                return x;
            })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Excludes well-known keys, web apps hosted in the desktop shell container, the self-launched
        /// Online/Offline app types and desktop services. Any launchable that cannot be cast to the expected interface is persisted.
        /// </summary>
        private static bool ApplicationShouldBePersisted(IApplicationRunningState application)
        {
            if (WellKnownAppKeys.ShouldNotBePersisted(application.ApplicationKey))
            {
                return false;
            }

            // For example, a web app whose container is DesktopShell returns false, while a web
            // launchable that is not an IWebApp returns true. A non-web launchable that is not an
            // IToolbarApp also returns true.
            switch (application.Launchable.Type)
            {
                case AppType.Web:
                    var webApp = application.Launchable as IWebApp;
                    return webApp == null || webApp.WebAppDetails.BrowserTechnology.Container != BrowserContainerType.DesktopShell;
                case AppType.Online:
                case AppType.Offline:
                    return false;
                default:
                    var toolbarApp = application.Launchable as IToolbarApp;
                    return toolbarApp == null || !toolbarApp.IsDesktopService;
            }
        }
    }
}
