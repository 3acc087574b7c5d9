/*
 * Automation logger contract, set up by handing Initialize the main window events service.
 */
using System.Net.Http;
using BrariVan.Toolbar.UI.Framework.MainWindow;

namespace BrariVan.Toolbar.UI.Services.AutomationLogging
{
    internal interface IAutomationLogger
    {
        void Initialize(IMainWindowEventsService mainWindowEventsService);
    }
}
