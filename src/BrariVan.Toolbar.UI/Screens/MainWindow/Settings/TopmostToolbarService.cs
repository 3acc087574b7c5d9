using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Settings;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Keeps the user's "toolbar always on top" choice in the shared settings, which are read before
    /// sign-in. A feature flag can force the toolbar on top whatever the user chose.
    /// </summary>
    [ManualRegistration]
    internal class TopmostToolbarService : ITopmostToolbarService, IToolbarApplicationService
    {
        private const string ForceAlwaysOnTopFlag = "toolbar.ui.force_always_on_top";

        private readonly ISettingsProvider _settingsProvider;
        private readonly IFeatureFlagManager _featureFlagManager;
        private bool _userTopmost;

        public event Action TopMostChanged = () => { };

        public TopmostToolbarService(ISettingsProvider settingsProvider, IFeatureFlagManager featureFlagManager)
        {
            _settingsProvider = settingsProvider;
            _featureFlagManager = featureFlagManager;
        }

        public bool ForceAlwaysOnTop { get; private set; }

        public bool IsTopmost => ForceAlwaysOnTop || _userTopmost;

        public async Task Initialize()
        {
            var settings = await _settingsProvider.GetSettingsAsync<TopmostToolbarSettings>();
            _userTopmost = settings.IsTopmost;
            ForceAlwaysOnTop = await _featureFlagManager.GetFlagValueAsync(ForceAlwaysOnTopFlag, false);
            TopMostChanged();
        }

        public async Task SetTopmost(bool topmost)
        {
            if (topmost == _userTopmost)
            {
                return;
            }

            _userTopmost = topmost;
            await _settingsProvider.UpdateSettings<TopmostToolbarSettings>(settings => settings.IsTopmost = topmost);
            TopMostChanged();
        }
    }

    /// <summary>
    /// The user's stored topmost choice.
    /// </summary>
    public class TopmostToolbarSettings
    {
        public bool IsTopmost { get; set; }
    }
}
