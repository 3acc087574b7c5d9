/*
 * Decides whether a component needs activation from a locked set of keys for components the
 * workspace manages. Keys added through the bag skip activation, and every other key needs it.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class UiComponentManagedInWorkspaceActivationStrategy : IUiComponentActivationStrategy, IManagedComponentsBag
    {
        private readonly object _workspaceManagedAreaAccess = new object();
        private readonly HashSet<UiKey> _workspaceAreas = new HashSet<UiKey>();

        public bool NeedsActivation(ComponentContext componentContext)
        {
            lock (_workspaceManagedAreaAccess)
            {
                // Example: after AddComponent(k), a context with key k gets false here until
                // RemoveComponent(k) is called.
                return !_workspaceAreas.Contains(componentContext.ComponentKey);
            }
        }

        public void AddComponent(UiKey componentKey)
        {
            lock (_workspaceManagedAreaAccess)
            {
                // Adding a key twice, or removing a key that is absent, leaves the set unchanged.
                _workspaceAreas.Add(componentKey);
            }
        }

        public void RemoveComponent(UiKey componentKey)
        {
            lock (_workspaceManagedAreaAccess)
            {
                _workspaceAreas.Remove(componentKey);
            }
        }
    }
}
