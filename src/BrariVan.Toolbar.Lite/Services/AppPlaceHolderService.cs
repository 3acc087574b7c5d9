using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Lite.Services.AppLauncher;

namespace BrariVan.Toolbar.Lite.Services
{
    /// <summary>
    /// While the session-expired screen is up, the apps Lite launched hold their place: their keys
    /// count as placeholders, so the running-apps monitor keeps Lite alive until a new token comes
    /// (or the screen closes). Lite draws no screen of its own here.
    /// </summary>
    internal sealed class AppPlaceHolderService : IAppPlaceHolderService
    {
        private static readonly ILog Log = LogManager.GetLogger<AppPlaceHolderService>();
        private readonly object _lock = new object();
        private readonly HashSet<string> _launchedAppKeys = new HashSet<string>();
        private string[] _placeHolders = new string[0];

        public AppPlaceHolderService(IAppLauncherService appLauncherService)
        {
            appLauncherService.LaunchSucceeded += (areaId, appKey, arguments) =>
            {
                lock (_lock)
                {
                    _launchedAppKeys.Add(appKey);
                }
            };
        }

        public event Action PlaceHoldersChanged = () => { };

        public IEnumerable<string> GetPlaceHoldersAppKeys()
        {
            lock (_lock)
            {
                return _placeHolders;
            }
        }

        public Task ShowSessionExpiredScreen()
        {
            lock (_lock)
            {
                _placeHolders = _launchedAppKeys.ToArray();
            }

            Log.InfoFormat("Session expired screen holds the place of {0}", string.Join(", ", _placeHolders));
            PlaceHoldersChanged();
            return TaskHelper.CompletedTask;
        }

        public Task CloseScreen()
        {
            lock (_lock)
            {
                _placeHolders = new string[0];
            }

            PlaceHoldersChanged();
            return TaskHelper.CompletedTask;
        }
    }
}
