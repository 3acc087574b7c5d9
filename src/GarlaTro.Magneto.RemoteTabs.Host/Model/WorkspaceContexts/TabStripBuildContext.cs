/*
 * Groups the build contexts of the tabs in one strip with the activation controller of the strip's
 * active tab. The list reference is stored as given and exposed only as an IEnumerable.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts
{
    internal sealed class TabStripBuildContext
    {
        private readonly List<TabBuildContext> _tabs;
        private readonly IActivationController _activeTab;

        public TabStripBuildContext(List<TabBuildContext> tabs, IActivationController activeTab)
        {
            _tabs = tabs;
            _activeTab = activeTab;
        }

        public IEnumerable<TabBuildContext> Tabs => _tabs;

        public IActivationController ActiveTab => _activeTab;
    }
}
