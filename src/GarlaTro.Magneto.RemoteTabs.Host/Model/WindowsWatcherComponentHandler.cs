/*
 * Registers a component with the windows watcher when it lives in the desktop or work-area region.
 * This runs for each component handed to HandleAsync.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public class WindowsWatcherComponentHandler : IUiComponentHandler
    {
        private readonly IWindowsWatcher _windowsWatcher;

        public WindowsWatcherComponentHandler(IWindowsWatcher windowsWatcher)
        {
            Guard.ArgumentIsNotNull(windowsWatcher, nameof(windowsWatcher));

            _windowsWatcher = windowsWatcher;
        }

        public Task HandleAsync(IUiComponentHandlerContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            UiKey regionKey = context.Component.RegionKey;
            // Components in any other region are ignored; those in the two listed regions must
            // expose an IWindow controller.
            if (regionKey == DesktopRegionBuilder.Key || regionKey == WorkAreaRegionBuilder.Key)
            {
                Guard.IsTrue(context.Component.TryGetController(out IWindow window));
                _windowsWatcher.Add(window, context.Component);
            }

            // The work is synchronous, so an already completed task is returned.
            return ThreadingExtensions.TrueTask;
        }
    }
}
