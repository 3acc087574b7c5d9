/*
 * Parameterless events for the main window being initialized and being required to close.
 */
using System;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    public interface IMainWindowEventsService
    {
        event Action MainWindowInitialized;
        event Action MainWindowCloseRequired;
    }
}
