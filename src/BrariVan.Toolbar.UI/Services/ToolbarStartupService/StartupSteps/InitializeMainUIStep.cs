using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.UI.Framework.MainWindow;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Chooses the main UI: Pandora when it is to be the main UI for this user, else the toolbar
    /// window. It sets that strategy on the context and initializes it deactivated; ShowMainUIStep
    /// shows it later. When Pandora fails to start, the toolbar window takes its place.
    /// </summary>
    internal sealed class InitializeMainUIStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeMainUIStep>();
        private readonly IMainWindowStrategyFactory _mainWindowStrategyFactory;
        private readonly IMainWindowStrategyContext _mainWindowStrategyContext;
        private readonly IPandoraAvailabilityChecker _pandoraAvailabilityChecker;

        public InitializeMainUIStep(IMainWindowStrategyFactory mainWindowStrategyFactory,
            IMainWindowStrategyContext mainWindowStrategyContext, IPandoraAvailabilityChecker pandoraAvailabilityChecker)
        {
            _mainWindowStrategyFactory = mainWindowStrategyFactory;
            _mainWindowStrategyContext = mainWindowStrategyContext;
            _pandoraAvailabilityChecker = pandoraAvailabilityChecker;
        }

        public string Description => "Initialize main UI";

        public async Task Perform(StartupContext startupContext)
        {
            if (await _pandoraAvailabilityChecker.UsePandoraAsMainUi())
            {
                var pandoraStrategy = _mainWindowStrategyFactory.CreatePandoraStrategy(startupContext);
                _mainWindowStrategyContext.TrySetStrategy(pandoraStrategy);
                try
                {
                    await pandoraStrategy.InitializeDeactivated();
                    return;
                }
                catch (Exception e)
                {
                    Log.Warn("Pandora could not be started as main UI; using the toolbar window", e);
                }
            }

            var toolbarStrategy = _mainWindowStrategyFactory.CreateToolbarStrategy();
            _mainWindowStrategyContext.TrySetStrategy(toolbarStrategy, true);
            await toolbarStrategy.InitializeDeactivated();
        }
    }
}
