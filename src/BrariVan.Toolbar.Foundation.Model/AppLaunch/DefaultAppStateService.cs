/*
 * Stores per-app default window state in preferences and applies it to Magneto web launches.
 * ApplyDefaultStateIfRequired reads the saved AppWindowStatePreferences under a key built from the
 * app key. When the launch details ask for the default size or layout, it builds a new launch
 * message with the merged values. SaveDefaultWindowState writes to that same key. When the saved
 * layout is used, it is also registered with the default-state consumer under the message's area
 * id.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal sealed class DefaultAppStateService : IDefaultAppStateService
    {
        private static readonly ILog Log = LogManager.GetLogger<DefaultAppStateService>();

        /// <summary>
        /// {0} is the app key; for example, "Chart" becomes
        /// "Toolbar/Magneto/DefaultAppWindowState/Chart".
        /// </summary>
        private const string DefaultStatePreference = "Toolbar/Magneto/DefaultAppWindowState/{0}";

        private readonly IPreferencesManager _preferenceManager;
        private readonly IDefaultAppStateConsumer _defaultAppStateConsumer;
        private readonly IMagnetoAppLaunchMessageToAreaIdConverter _messageToAreaIdConverter;

        public DefaultAppStateService(
            IPreferencesManager preferenceManager,
            IDefaultAppStateConsumer defaultAppStateConsumerProvider,
            IMagnetoAppLaunchMessageToAreaIdConverter messageToAreaIdConverter)
        {
            _preferenceManager = preferenceManager;
            _defaultAppStateConsumer = defaultAppStateConsumerProvider;
            _messageToAreaIdConverter = messageToAreaIdConverter;
        }

        public async Task<ILaunchMessage> ApplyDefaultStateIfRequired(ILaunchMessage message)
        {
            // Several cases return the message unchanged: other message kinds, launches into a
            // prepared area, apps with no saved state, and launches that request neither the
            // default size nor the default layout.
            if (!(message is IMagnetoWebAppLaunchMessage magnetoMessage))
            {
                return message;
            }

            if (magnetoMessage.LaunchInPreparedArea)
            {
                return magnetoMessage;
            }

            var defaultWindowStateKey = GetDefaultAppWindowStatePreferenceKey(magnetoMessage.AppKey);

            var defaultAppWindowState = await _preferenceManager.GetValueAsync<AppWindowStatePreferences>(defaultWindowStateKey);

            if (defaultAppWindowState == null)
            {
                return magnetoMessage;
            }

            if (!magnetoMessage.MagnetoAppLaunchDetails.ApplyDefaultLayoutOnLaunch && !magnetoMessage.MagnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch)
            {
                return magnetoMessage;
            }

            var magnetoAppLaunchDetails = magnetoMessage.MagnetoAppLaunchDetails;

            // With ApplyDefaultSizeOnLaunch, each saved value is used when present and the initial
            // value is used when it is null; without that flag the initial values stay. Example:
            // saved Width 800, saved Height null and initial 1024x768 give 800x768.
            var width = magnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch ? defaultAppWindowState.Width ?? magnetoAppLaunchDetails.InitialWidth : magnetoAppLaunchDetails.InitialWidth;
            var height = magnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch ? defaultAppWindowState.Height ?? magnetoAppLaunchDetails.InitialHeight : magnetoAppLaunchDetails.InitialHeight;
            var isMaximized = magnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch ? defaultAppWindowState.IsMaximized ?? magnetoAppLaunchDetails.IsInitiallyMaximized : magnetoAppLaunchDetails.IsInitiallyMaximized;

            // True when the saved layout should be used, which means layout defaults are requested
            // and the message brought no layout of its own. A provided layout always wins, and the
            // saved layout may itself be null.
            var providedInnerLayout = magnetoAppLaunchDetails.ApplyDefaultLayoutOnLaunch && magnetoMessage.ProvidedInnerLayout == null;
            var innerLayout = providedInnerLayout ? defaultAppWindowState.SerializedInnerLayout : magnetoMessage.ProvidedInnerLayout;

            if (providedInnerLayout)
            {
                _defaultAppStateConsumer.RegisterDefaultLayout(_messageToAreaIdConverter.Convert(magnetoMessage), defaultAppWindowState.SerializedInnerLayout);
            }

            // Every other detail is copied from the original details; only width, height and
            // maximized state can change.
            var magnetoAppLaunchParameters = new MagnetoAppLaunchDetails(magnetoAppLaunchDetails.CalculatedEntryPointKey,
                magnetoAppLaunchDetails.BundleAppKey,
                width,
                height,
                isMaximized,
                magnetoAppLaunchDetails.IsPopup,
                magnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch,
                magnetoAppLaunchDetails.ApplyDefaultLayoutOnLaunch,
                magnetoAppLaunchDetails.WorkspaceDetails,
                magnetoAppLaunchDetails.IsBeforeUnloadPermitted
            );

            // The full layout string is written to the info log, not just its length.
            Log.InfoFormat("Applying saved default state for app {0}: size={1}x{2}, isMaximized={3}, layout={4}", magnetoMessage.AppKey, width, height, isMaximized, innerLayout);

            // A new MagnetoWebAppLaunchMessage is built from the original message, the merged
            // details and the chosen layout, and is returned in place of the original.
            magnetoMessage = new MagnetoWebAppLaunchMessage(magnetoMessage, magnetoAppLaunchParameters, innerLayout, magnetoMessage.SkipPopupSetting);

            return magnetoMessage;
        }

        public async Task SaveDefaultWindowState(string appKey, AppWindowStatePreferences appWindowState)
        {
            Log.InfoFormat("Saving default window state for {0}: {1}", appKey, appWindowState);
            var saveLocation = GetDefaultAppWindowStatePreferenceKey(appKey);
            await _preferenceManager.WriteValueAsync(saveLocation, appWindowState);
        }

        private static string GetDefaultAppWindowStatePreferenceKey(string appKey)
        {
            return string.Format(DefaultStatePreference, appKey);
        }
    }
}
