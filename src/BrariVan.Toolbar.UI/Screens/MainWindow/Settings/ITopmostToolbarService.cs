/*
 * Internal toolbar topmost setting: a forced flag, the current state, an asynchronous setter and a
 * change event.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    internal interface ITopmostToolbarService
    {
        bool ForceAlwaysOnTop { get; }

        bool IsTopmost { get; }

        Task SetTopmost(bool topmost);

        event Action TopMostChanged;
    }
}
