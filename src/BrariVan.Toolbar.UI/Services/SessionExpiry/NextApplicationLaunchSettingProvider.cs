/*
 * Stores the choices the session-expiry flow carries across a restart: a preselected layout and
 * layout id for the next launch, a highlighted layout, a remembered layout choice and a remembered
 * exit choice. Each value has two stores: a server key written through the layout manager, used
 * only while roaming is enabled, and a property of the local SessionExpiredRestartSettings. Reads
 * try the server first and fall back to local settings when the server holds nothing. Writes
 * always update the local store and, while roaming, the server key, concurrently. The preselected
 * layout and layout id are read once, since fetching them resets them to null.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    /// <summary>
    /// One implementation serves the session-expiration, application-launch and remembered-layout
    /// setting interfaces, so all three read and write the same stores.
    /// </summary>
    [ManualRegistration]
    public class NextApplicationLaunchSettingProvider : ISessionExpirationSettingProvider, IApplicationLaunchSettingProvider, IRememberedLayoutSettingProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<NextApplicationLaunchSettingProvider>();
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILayoutManager _layoutManager;

        /// <summary>
        /// Keys under which the layout manager keeps each value on the server; the local copy lives
        /// in a SessionExpiredRestartSettings property instead, picked by the lambda each caller
        /// passes.
        /// </summary>
        private const string PreselectedLayoutPath = "PreselectedLayout";
        private const string PreselectedLayoutIdPath = "PreselectedLayoutId";
        private const string HighlightedLayoutChoicePath = "HighlightedLayoutChoice";
        private const string RememberedLayoutChoicePath = "RememberedLayoutChoice";
        private const string RememberedDontAskExitChoicePath = "RememberedDontAskExitChoice";

        public NextApplicationLaunchSettingProvider(ISettingsProvider settingsProvider, ILayoutManager layoutManager)
        {
            _settingsProvider = settingsProvider;
            _layoutManager = layoutManager;
        }

        /// <summary>
        /// Reads the preselected layout, server first, then clears it in both stores so it applies
        /// to a single launch. The value read before the reset is returned; if the reset throws,
        /// the exception propagates and the value is not returned.
        /// </summary>
        public async Task<LayoutSelection?> GetPreselectedLayoutToLoad()
        {
            var preselectedLayout = await LoadLayoutSetting(settings => settings.SelectedLayoutBeforeRestart, PreselectedLayoutPath);
            Log.Info($"Loaded {preselectedLayout} preselected layout");

            // Writing null clears the server key only if roaming is enabled at this second check;
            // the local property is cleared either way.
            await UpdateLayoutSetting((settings, choice) => settings.SelectedLayoutBeforeRestart = choice, PreselectedLayoutPath, default(LayoutSelection?));
            Log.Info($"Successfully reset preselected layout setting");

            return preselectedLayout;
        }

        public async Task PreselectLayoutForNextLaunch(LayoutSelection layoutSelection)
        {
            Log.Info($"Preselected layout {layoutSelection} is saving via setting provider");

            await UpdateLayoutSetting((settings, selection) => settings.SelectedLayoutBeforeRestart = selection, PreselectedLayoutPath, layoutSelection);
        }

        /// <summary>
        /// Same read-once pattern for the layout id, except a string is checked: a null or empty id
        /// from the server also falls back to local settings.
        /// </summary>
        public async Task<string> GetPreselectedLayoutIdToLoad()
        {
            string preselectedLayoutId = null;
            // With roaming off or the layout service unavailable, the server is not consulted and
            // preselectedLayoutId stays null here.
            if (await IsRoamingEnabled())
            {
                preselectedLayoutId = await _layoutManager.GetValueAsync<string>(PreselectedLayoutIdPath, default(string));
            }
            if (!string.IsNullOrEmpty(preselectedLayoutId))
            {
                Log.Info($"Preselected Layout Id '{preselectedLayoutId}' has been loaded from the server (PreselectedLayoutId)");
            }
            else
            {
                Log.Info("There is no 'PreselectedLayoutId' layout on the server. Checking local settings");
                var settings = await _settingsProvider.GetUserAccountSettingsAsync<SessionExpiredRestartSettings>();
                // settings itself may be null; the null-conditional keeps that case on the
                // nothing-found path.
                if (!string.IsNullOrEmpty(settings?.SelectedLayoutIdBeforeRestart))
                {
                    preselectedLayoutId = settings.SelectedLayoutIdBeforeRestart;
                    Log.Info($"Preselected Layout Id '{preselectedLayoutId}' has been loaded from local settings");
                }
                else
                {
                    Log.Info("There is no preselected layout in local settings");
                }
            }
            // Cleared on every call, whether a value was found or not, through the same two-store
            // write used for saving.
            await PreselectLayoutIdForNextLaunch(null);
            Log.Info("Successfully reset preselected layout Id setting");

            return preselectedLayoutId;
        }

        public async Task PreselectLayoutIdForNextLaunch(string layoutId)
        {
            Log.Info($"Preselected layout Id '{layoutId}' is saving via setting provider");

            // The roaming check is awaited before the local update is created, so that update
            // starts only afterwards; both writes then run concurrently and a failure in either
            // surfaces from WhenAll. Example: roaming off gives only a local
            // SelectedLayoutIdBeforeRestart update.
            await Task.WhenAll(
                (await IsRoamingEnabled()) ? _layoutManager.WriteValueAsync(PreselectedLayoutIdPath, layoutId) : TaskHelper.CompletedTask,
                _settingsProvider.UpdateUserAccountSettings<SessionExpiredRestartSettings>(settings => settings.SelectedLayoutIdBeforeRestart = layoutId)
            );

            Log.Info($"Preselected layout Id '{layoutId}' saved via setting provider");
        }

        public async Task<LayoutSelection?> GetHighlightedLayout()
        {
            return await LoadLayoutSetting(settings => settings.DefaultSelectedActionOnSessionExpiration, HighlightedLayoutChoicePath);
        }

        public async Task SetHighlightedLayout(LayoutSelection highlightedLayout)
        {
            await UpdateLayoutSetting((settings, choice) => settings.DefaultSelectedActionOnSessionExpiration = choice, HighlightedLayoutChoicePath, highlightedLayout);
        }

        public async Task<LayoutSelection?> GetRememberedLayoutChoice()
        {
            return await LoadLayoutSetting(settings => settings.RememberedLayoutChoiceOnSessionExpiration, RememberedLayoutChoicePath);
        }

        /// <summary>
        /// Accepts null, which clears the remembered choice in both stores; SetLayoutChoice relies
        /// on this for choices that map to no selection.
        /// </summary>
        public async Task SetRememberedLayoutChoice(LayoutSelection? rememberedLayout)
        {
            await UpdateLayoutSetting((settings, choice) => settings.RememberedLayoutChoiceOnSessionExpiration = choice, RememberedLayoutChoicePath, rememberedLayout);
        }

        public async Task<DontAskExitSelectionResult?> GetRememberedDontAskExitChoice()
        {
            return await LoadDontAskSetting(settings => settings.RememberedDontAskExitChoiceOnSessionExpiration, RememberedDontAskExitChoicePath);
        }

        public async Task SetRememberedDontAskExitChoice(DontAskExitSelectionResult? rememberedDontAsk)
        {
            await UpdateDontAskSetting((settings, choice) => settings.RememberedDontAskExitChoiceOnSessionExpiration = choice, RememberedDontAskExitChoicePath, rememberedDontAsk);
        }

        /// <summary>
        /// Mirrors LoadLayoutSetting for the exit choice: a server value wins when present,
        /// otherwise the property picked by localSettingsGetter, otherwise null.
        /// </summary>
        private async Task<DontAskExitSelectionResult?> LoadDontAskSetting(Func<SessionExpiredRestartSettings, DontAskExitSelectionResult?> localSettingsGetter, string dontAskSettingPath)
        {
            if (await IsRoamingEnabled())
            {
                var result = await _layoutManager.GetValueAsync<DontAskExitSelectionResult?>(dontAskSettingPath, default(DontAskExitSelectionResult?));
                if (result.HasValue)
                {
                    Log.Debug($"Got {result.Value} dontAsk from server ({dontAskSettingPath})");
                    return result;
                }
                Log.Debug($"There is no {dontAskSettingPath} dontAsk on server. Checking local settings");
            }

            var settings = await _settingsProvider.GetUserAccountSettingsAsync<SessionExpiredRestartSettings>();
            if (settings != null)
            {
                var result = localSettingsGetter(settings);
                if (result.HasValue)
                {
                    Log.Info($"DontAsk choice {result} have been loaded from local settings");
                    return result;
                }
            }

            Log.Info("There is no preselected dontAsk in settings");
            return default(DontAskExitSelectionResult?);
        }

        /// <summary>
        /// Resolves one layout value. With roaming on, a server value is returned as is; a null
        /// server value falls through to local settings, and a null settings object or null
        /// property yields null. Example: roaming on, server null, local Saved returns Saved.
        /// </summary>
        private async Task<LayoutSelection?> LoadLayoutSetting(Func<SessionExpiredRestartSettings, LayoutSelection?> localSettingsGetter, string layoutSettingPath)
        {
            if (await IsRoamingEnabled())
            {
                var result = await _layoutManager.GetValueAsync<LayoutSelection?>(layoutSettingPath, default(LayoutSelection?));
                if (result.HasValue)
                {
                    Log.Debug($"Got {result.Value} layout from server ({layoutSettingPath})");
                    return result;
                }
                Log.Debug($"There is no {layoutSettingPath} layout on server. Checking local settings");
            }

            var settings = await _settingsProvider.GetUserAccountSettingsAsync<SessionExpiredRestartSettings>();
            if (settings != null)
            {
                var result = localSettingsGetter(settings);
                if (result.HasValue)
                {
                    Log.Info($"Layout choice {result} have been loaded from local settings");
                    return result;
                }
            }
            Log.Info("There is no preselected layout in settings");
            return null;
        }

        /// <summary>
        /// Exit-choice counterpart of the two-store layout write; the overloads below each touch a
        /// single store.
        /// </summary>
        private async Task UpdateDontAskSetting(Action<SessionExpiredRestartSettings, DontAskExitSelectionResult?> localSettingsSetter, string dontAskSettingPath, DontAskExitSelectionResult? value)
        {
            await Task.WhenAll(
                (await IsRoamingEnabled()) ? UpdateDontAskSetting(dontAskSettingPath, value) : TaskHelper.CompletedTask,
                UpdateLocalDontAskSetting(localSettingsSetter, value)
            );
        }

        private async Task UpdateDontAskSetting(string dontAskSettingPath, DontAskExitSelectionResult? dontAskSelectionResult)
        {
            Log.Debug($"Updating dontAsk settings for server to {dontAskSelectionResult}");
            await _layoutManager.WriteValueAsync(dontAskSettingPath, dontAskSelectionResult);
        }

        private async Task UpdateLocalDontAskSetting(Action<SessionExpiredRestartSettings, DontAskExitSelectionResult?> localSettingsSetter, DontAskExitSelectionResult? dontAskSelectionResult)
        {
            Log.Debug($"Updating local preselected dontAsk to {dontAskSelectionResult}");
            await _settingsProvider.UpdateUserAccountSettings<SessionExpiredRestartSettings>(settings => localSettingsSetter(settings, dontAskSelectionResult));
        }

        /// <summary>
        /// Shared write path for every layout setter. The server write is chosen only if
        /// IsRoamingEnabled returns true at this moment, while the local update always runs; the
        /// method completes only after both writes finish.
        /// </summary>
        private async Task UpdateLayoutSetting(Action<SessionExpiredRestartSettings, LayoutSelection?> localSettingsSetter, string layoutSettingPath, LayoutSelection? value)
        {
            await Task.WhenAll(
                (await IsRoamingEnabled()) ? UpdateLayoutSetting(layoutSettingPath, value) : TaskHelper.CompletedTask,
                UpdateLocalLayoutSetting(localSettingsSetter, value)
            );
        }

        private async Task UpdateLayoutSetting(string layoutSettingPath, LayoutSelection? layoutSelectionResult)
        {
            Log.Debug($"Updating layout settings for server to {layoutSelectionResult}");
            await _layoutManager.WriteValueAsync(layoutSettingPath, layoutSelectionResult);
        }

        private async Task UpdateLocalLayoutSetting(Action<SessionExpiredRestartSettings, LayoutSelection?> localSettingsSetter, LayoutSelection? layoutSelectionResult)
        {
            Log.Debug($"Updating local preselected layout to {layoutSelectionResult}");
            await _settingsProvider.UpdateUserAccountSettings<SessionExpiredRestartSettings>(settings => localSettingsSetter(settings, layoutSelectionResult));
        }

        /// <summary>
        /// Roaming counts as enabled only when the layout service is available and reports a
        /// roaming layout. It is evaluated afresh on every read and write, so each follows the
        /// state at its own moment.
        /// </summary>
        private async Task<bool> IsRoamingEnabled()
        {
            if (!_layoutManager.IsAvailable)
            {
                Log.Warn("Layout service is not available on roaming checking. Returning false");
                return false;
            }

            var result = await _layoutManager.IsRoamingLayout();
            Log.Debug($"Checked IsRoamingEnabled. Result: {result}");
            return result;
        }

        /// <summary>
        /// Returns at once and saves on the thread pool, so the caller gets no completion or error
        /// from the save. LayoutChoice.None, or any unmapped value, converts to null and clears the
        /// remembered choice.
        /// </summary>
        public void SetLayoutChoice(LayoutChoice layoutChoice)
        {
            Log.Debug($"Invoking {nameof(SetLayoutChoice)}({layoutChoice})");
            TaskHelper.RunOnThreadPool(async () =>
            {
                var layoutSelectionResult = ConvertToLayoutSelectionResult(layoutChoice);
                Log.Debug($"Converted {layoutChoice} to {layoutSelectionResult}");
                await SetRememberedLayoutChoice(layoutSelectionResult);
            });
        }

        /// <summary>
        /// Maps the stored selection back; when neither store holds a value the result is
        /// LayoutChoice.None.
        /// </summary>
        public async Task<LayoutChoice> GetLayoutChoice()
        {
            return ConvertToLayoutChoice(await GetRememberedLayoutChoice());
        }

        /// <summary>
        /// Recent is stored as LayoutSelection.Running, which ConvertToLayoutChoice maps back to
        /// Recent; every other choice becomes null.
        /// </summary>
        private static LayoutSelection? ConvertToLayoutSelectionResult(LayoutChoice layoutChoice)
        {
            switch (layoutChoice)
            {
                case LayoutChoice.Saved:
                    return LayoutSelection.Saved;
                case LayoutChoice.Recent:
                    return LayoutSelection.Running;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Null and unmapped values both read back as LayoutChoice.None.
        /// </summary>
        private static LayoutChoice ConvertToLayoutChoice(LayoutSelection? layoutSelectionResult)
        {
            if (layoutSelectionResult.HasValue)
            {
                switch (layoutSelectionResult.Value)
                {
                    case LayoutSelection.Saved:
                        return LayoutChoice.Saved;
                    case LayoutSelection.Running:
                        return LayoutChoice.Recent;
                }
            }
            return LayoutChoice.None;
        }

        /// <summary>
        /// Same thread-pool save as SetLayoutChoice; a choice other than ExitWithoutSave or
        /// ExitWithSave becomes null and clears the stored exit choice.
        /// </summary>
        public void SetDontAskExitChoice(DontAskExitChoice dontAskChoice)
        {
            Log.Debug($"Invoking {nameof(SetDontAskExitChoice)}({dontAskChoice})");
            TaskHelper.RunOnThreadPool(async () =>
            {
                var dontAskSelectionResult = ConvertToDontAskExitSelectionResult(dontAskChoice);
                Log.Debug($"Converted {dontAskChoice} to {dontAskSelectionResult}");
                await SetRememberedDontAskExitChoice(dontAskSelectionResult);
            });
        }

        public async Task<DontAskExitChoice> GetDontAskExitChoice()
        {
            return ConvertToDontAskExitChoice(await GetRememberedDontAskExitChoice());
        }

        private static DontAskExitSelectionResult? ConvertToDontAskExitSelectionResult(DontAskExitChoice dontAskChoice)
        {
            switch (dontAskChoice)
            {
                case DontAskExitChoice.ExitWithoutSave:
                    return DontAskExitSelectionResult.ExitWithoutSave;
                case DontAskExitChoice.ExitWithSave:
                    return DontAskExitSelectionResult.ExitWithSave;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Null reads back as DontAskExitChoice.None.
        /// </summary>
        private static DontAskExitChoice ConvertToDontAskExitChoice(DontAskExitSelectionResult? dontAskSelectionResult)
        {
            if (dontAskSelectionResult.HasValue)
            {
                switch (dontAskSelectionResult.Value)
                {
                    case DontAskExitSelectionResult.ExitWithoutSave:
                        return DontAskExitChoice.ExitWithoutSave;
                    case DontAskExitSelectionResult.ExitWithSave:
                        return DontAskExitChoice.ExitWithSave;
                }
            }
            return DontAskExitChoice.None;
        }
    }
}
