/*
 * Decides which desktop layout the toolbar loads at startup by checking three sources in turn: a
 * layout named on the command line, a layout preselected by the launch-setting provider, and
 * finally the restore-session dialog. The first source that yields a value wins. The dialog is
 * shown only when neither earlier source supplies one.
 */
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.Shutdown;

namespace BrariVan.Toolbar.UI.Screens.LayoutSelection
{
    /// <summary>
    /// Implements IDesktopLayoutSelector. Its dependencies arrive through the constructor and are
    /// held in readonly fields, so the class keeps no state between calls.
    /// </summary>
    public class DesktopLayoutSelector : IDesktopLayoutSelector
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopLayoutSelector>();

        private readonly ILayoutSelectionDialogFactory _layoutSelectionDialogFactory;
        private readonly IApplicationLaunchSettingProvider _applicationLaunchSettingProvider;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ICommandLineArguments _commandLineArguments;

        public DesktopLayoutSelector(ILayoutSelectionDialogFactory layoutSelectionDialogFactory,
            IApplicationLaunchSettingProvider applicationLaunchSettingProvider,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
             ICommandLineArguments commandLineArguments)
        {
            _layoutSelectionDialogFactory = layoutSelectionDialogFactory;
            _applicationLaunchSettingProvider = applicationLaunchSettingProvider;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Each call reads the command line and the provider again. A call that falls through to
        /// the dialog waits until the user answers it.
        /// </summary>
        public async Task<LayoutSelectionResult> SelectLayoutToLoad()
        {
            // An empty or whitespace-only argument counts as absent, so the provider is consulted
            // next.
            if(!string.IsNullOrWhiteSpace(_commandLineArguments.LoadLayout))
            {
                // The command-line value becomes the second argument and the selection is marked
                // Saved. This path queries no provider and publishes no analytics event.
                return new LayoutSelectionResult(Foundation.LayoutSelection.Saved, _commandLineArguments.LoadLayout);
            }

            var layoutToLoad = await _applicationLaunchSettingProvider.GetPreselectedLayoutToLoad();

            // The id is fetched right after the layout and before the null check, so both provider
            // calls happen whenever the command-line argument is blank.
            var desktopId =  await _applicationLaunchSettingProvider.GetPreselectedLayoutIdToLoad();

            // The preselected layout is nullable; null means the provider has made no choice and
            // the dialog decides.
            if (layoutToLoad != null)
            {
                var selectedValue = layoutToLoad.Value;
                // Queues an analytics event that tags this start with the preselected value and
                // its source. The call is not awaited, so it does not delay the result.
                _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutSelectionEvent.Create(LayoutSelectionEventType.OnToolbarStart,
                    selectedValue,
                    SelectionSourceType.LayoutPreselectedForLaunch));
                Log.Info($"ApplicationLaunchSettingProvider has preselected layout. Will load {selectedValue} without showing dialog");
                return new LayoutSelectionResult(selectedValue, desktopId);
            }
            else
            {
                Log.Info("ApplicationLaunchSettingProvider do not have preselected layout. Layout selection dialog would be shown");
            }

            // Waits for the restore-session dialog and converts its answer into the same result
            // type the other two paths return.
            return (await _layoutSelectionDialogFactory.ShowRestoreSessionDialog()).ToSelectionResult();
        }
    }
}
