/*
 * Creates main-window strategies: a toolbar one with no arguments and a Pandora one from a
 * ToolbarStartupService startup context.
 */
using ToolbarStartupService = BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    public interface IMainWindowStrategyFactory
    {
        IMainWindowStrategy CreateToolbarStrategy();
        IMainWindowStrategy CreatePandoraStrategy(ToolbarStartupService.StartupContext startupContext);
    }
}
