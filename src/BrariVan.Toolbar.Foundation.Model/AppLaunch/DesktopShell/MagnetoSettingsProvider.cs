/*
 * Supplies Magneto launch settings from two sources: plain values read straight from the command
 * line arguments on each call, and four preference-backed values that are each worked out at most
 * once and handed out as a shared task. The dock manager mode and the multi-process tabs flag look
 * at the command line first, then read preferences, catch read failures and fall back to fixed
 * values. The workspaces and magnetism flags read preferences directly. No preference is read
 * until the matching public method is first called.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Each setting is worked out once per provider. A faulted preference read stays cached in its
    /// lazy task.
    /// </summary>
    [ManualRegistration]
    internal class MagnetoSettingsProvider : IMagnetoSettingsProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoSettingsProvider>();

        /// <summary>
        /// Static, so one host id per toolbar process unless the command line supplies one.
        /// </summary>
        private static readonly string MagnetoHostId = "MagnetoHost-" + Guid.NewGuid();

        /// <summary>
        /// Serves both as the default passed to the preference read and as the replacement for a
        /// stored NotSpecified, so either case yields TabbingAndDocking.
        /// </summary>
        private static readonly DockManagerMode DefaultDockMangerMode = DockManagerMode.TabbingAndDocking;

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IPreferencesManager _preferencesManager;

        /// <summary>
        /// Each lazy uses the default thread-safe mode, so concurrent first calls run the factory
        /// once and every caller awaits the same task and gets the same result.
        /// </summary>
        private readonly Lazy<Task<bool>> _areMultiProcessTabsDisabled;
        private readonly Lazy<Task<bool>> _areWorkspacesEnabled;
        private readonly Lazy<Task<bool>> _isMagnetismEnabled;
        private readonly Lazy<Task<DockManagerMode>> _dockManagerModeTaskLazy;

        // ReSharper disable InconsistentNaming
        private const string EnableMultiProcessTabsPreference = "Toolbar/Magneto/EnableMultiProcessTabs";
        /// <summary>
        /// Keys passed to the preferences manager; each is read by one private method only.
        /// </summary>
        private const string EnableWorkspacesPreference = "Toolbar/Magneto/EnableWorkspaces";
        private const string DockManagerModePreference = "Toolbar/Magneto/DockManagerMode";
        private const string EnableMagnetismPreference = "Toolbar/Magneto/EnableMagnetism";
        // ReSharper restore InconsistentNaming

        public MagnetoSettingsProvider(
            ISystemEnvironment systemEnvironment,
            ICommandLineArguments commandLineArguments,
            IPreferencesManager preferencesManager)
        {
            _commandLineArguments = commandLineArguments;
            _preferencesManager = preferencesManager;

            // These lines only wrap the factories: each async method starts when its public method
            // is first called, and runs on that caller's thread until its first await.
            _areMultiProcessTabsDisabled = new Lazy<Task<bool>>(GetAreMultiProcessTabsDisabled);
            _areWorkspacesEnabled = new Lazy<Task<bool>>(GetAreWorkspacesEnabled);
            _dockManagerModeTaskLazy = new Lazy<Task<DockManagerMode>>(CalculateDockManagerMode);
            _isMagnetismEnabled = new Lazy<Task<bool>>(GetIsMagnetismEnabled);
        }

        public bool EnableWADKMetadataValidation
        {
            get { return _commandLineArguments.EnableWADKMetadataValidation; }
        }

        /// <summary>
        /// A null command line id falls back to the static id, so every provider in the process
        /// returns the same fallback.
        /// </summary>
        public string GetMagnetoHostId()
        {
            return _commandLineArguments.MagnetoHostId ?? MagnetoHostId;
        }

        /// <summary>
        /// This and the following plain getters read the command line on every call and are not
        /// cached, unlike the preference-backed settings.
        /// </summary>
        public bool GetMagnetoHideRunningWindowsGroup()
        {
            return _commandLineArguments.MagnetoHideRunningWindowsGroup;
        }

        public bool GetIsAutomationEnabled()
        {
            return _commandLineArguments.EnableMagnetoAutomation;
        }

        public bool GetIsLegacyAppsDebugEnabled()
        {
            return _commandLineArguments.EnableMagnetoLegacyAppDebug;
        }

        public TimeSpan? GetMagnetoIPCSendTimeout()
        {
            return _commandLineArguments.MagnetoIPCSendTimeout;
        }

        /// <summary>
        /// Returns the same task on every call, so the preference is read once per provider.
        /// </summary>
        public Task<bool> AreMultiProcessTabsDisabled()
        {
            return _areMultiProcessTabsDisabled.Value;
        }

        public Task<bool> AreWorkspacesEnabled()
        {
            return _areWorkspacesEnabled.Value;
        }

        public Task<bool> IsMagnetismEnabled()
        {
            return _isMagnetismEnabled.Value;
        }

        public Task<DockManagerMode> GetDockManagerMode()
        {
            return _dockManagerModeTaskLazy.Value;
        }

        /// <summary>
        /// Order: command line first, then preferences, then the NotSpecified replacement.
        /// </summary>
        private async Task<DockManagerMode> CalculateDockManagerMode()
        {
            // A command line mode other than None overrides preferences.
            if (_commandLineArguments.MagnetoDockManagerMode != DockManagerMode.NotSpecified)
            {
                Log.Info($"Using dock manager mode [{_commandLineArguments.MagnetoDockManagerMode}] from command line");
                return _commandLineArguments.MagnetoDockManagerMode;
            }

            // Tabbing is the fallback only when reading preferences throws; a stored None becomes
            // the Hybrid default below.
            var dockManagerModeFromPreferences = DockManagerMode.TabbingOnly;

            try
            {
                dockManagerModeFromPreferences = await GetDockMangerModeFromPreferences();
            }
            catch (Exception exception)
            {
                Log.Warn("Cannot get get dock manager mode from preferences - falling back to tabbing only.", exception);
            }

            Log.Info($"Dock manager mode [{dockManagerModeFromPreferences}] is received from preferences");

            // Example: with no command line mode, a stored NotSpecified becomes TabbingAndDocking,
            // while a throwing read skips this branch and returns TabbingOnly.
            if (dockManagerModeFromPreferences == DockManagerMode.NotSpecified)
            {
                dockManagerModeFromPreferences = DefaultDockMangerMode;
            }

            return dockManagerModeFromPreferences;
        }

        /// <summary>
        /// Only an exact Docking on the command line returns early; TabbingOnly or any other mode
        /// still goes on to the preference, and the mode resolved by CalculateDockManagerMode is
        /// not consulted.
        /// </summary>
        private async Task<bool> GetAreMultiProcessTabsDisabled()
        {
            // A Docking mode on the command line disables multi-process tabs before preferences
            // are read.
            if (_commandLineArguments.MagnetoDockManagerMode == DockManagerMode.Docking)
            {
                Log.Warn("MultiProcessTabs are disabled in command line");
                return true;
            }

            // Defaults to disabled, so a failing read ends up disabled, while a missing preference
            // defaults to enabled.
            var disabledInPreferences = true;

            try
            {
                var isEnabled = await IsMultiTabsEnabledInPreferences();
                // Inverts the preference: a stored true gives false here. With the key missing,
                // the default of true is used, so the tabs end up enabled.
                disabledInPreferences = !isEnabled;
            }
            catch (Exception exception)
            {
                Log.Warn("Cannot get multi-process tabs enabled state from preferences with exception - falling back to disabled.", exception);
            }

            if (disabledInPreferences)
            {
                Log.Warn("MultiProcessTabs are disabled by preference");
            }
            else
            {
                Log.Info("MultiProcessTabs are enabled");
            }

            // True means disabled.
            return disabledInPreferences;
        }

        private async Task<bool> IsMultiTabsEnabledInPreferences()
        {
            // The second argument is the default for a missing key, so tabs count as enabled
            // unless the preference says otherwise.
            return await _preferencesManager.GetValueAsync(EnableMultiProcessTabsPreference, true);
        }

        private async Task<DockManagerMode> GetDockMangerModeFromPreferences()
        {
            // A missing key yields TabbingAndDocking here, before the NotSpecified check in the
            // caller.
            return await _preferencesManager.GetValueAsync(DockManagerModePreference, DefaultDockMangerMode);
        }

        private async Task<bool> GetAreWorkspacesEnabled()
        {
            // Workspaces default to enabled when the key is missing. Unlike the two methods above,
            // a failing read is not caught here.
            return await _preferencesManager.GetValueAsync(EnableWorkspacesPreference, true);
        }

        private async Task<bool> GetIsMagnetismEnabled()
        {
            // Magnetism is off unless the preference enables it.
            return await _preferencesManager.GetValueAsync(EnableMagnetismPreference, false);
        }
    }
}
