/*
 * Holds a window's UI component and the build contexts of its tab strips, giving a window → tab
 * strip → tab tree. The list reference is stored as given and exposed only as an IEnumerable.
 */
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts
{
    internal sealed class WindowBuildContext
    {
        private readonly List<TabStripBuildContext> _tabsStrips;

        public WindowBuildContext(IUiComponent windowUiComponent, List<TabStripBuildContext> tabsStrips)
        {
            WindowUiComponent = windowUiComponent;
            _tabsStrips = tabsStrips;
        }

        public IUiComponent WindowUiComponent { get; private set; }

        public IEnumerable<TabStripBuildContext> TabsStrips => _tabsStrips;
    }
}
