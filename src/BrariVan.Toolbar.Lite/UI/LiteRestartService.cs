/*
 * Stands in for the restart service inside Lite. A restart request is logged with its reason and
 * passed to the main toolbar client, and nothing is shut down in this process.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Services;
using BrariVan.Toolbar.Model.RestartService;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite does not restart itself: it asks the main toolbar that started it to restart.
    /// </summary>
    internal sealed class LiteRestartService : IRestartToolbarService
    {
        private static readonly ILog Log = LogManager.GetLogger<LiteRestartService>();
        private readonly IMainToolbarClient _mainToolbarClient;

        public LiteRestartService(IMainToolbarClient mainToolbarClient)
        {
            _mainToolbarClient = mainToolbarClient;
        }

        public Task RestartAsync(ShutdownReason reason, bool useNewFolder, string targetVersion = null, ShutdownMethod shutdownMethod = ShutdownMethod.IfPossibleWithoutUIInteraction, Action<bool> shutdownConfirmedAction = null, Func<List<string>, List<string>> argumentsModificator = null)
        {
            Log.InfoFormat("Restart requested ({0}); asking the main toolbar to restart", reason);
            // The returned task is already complete when this method returns, so awaiting
            // RestartAsync does not wait for the main toolbar to restart.
            _mainToolbarClient.Restart();
            return TaskHelper.CompletedTask;
        }
    }
}
