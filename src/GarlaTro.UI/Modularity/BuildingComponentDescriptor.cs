/*
 * Holds two tasks for one component being built: one that yields the UiKey of its root region, and
 * one that tracks the component itself. The constructor and getters only store and return them.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity
{
    internal sealed class BuildingComponentDescriptor
    {
        private readonly Task<UiKey> _rootRegionTask;
        private readonly Task _componentTask;

        public BuildingComponentDescriptor( Task<UiKey> rootRegionTask, Task componentTask )
        {
            _rootRegionTask = rootRegionTask;
            _componentTask = componentTask;
        }

        public Task<UiKey> RootRegionTask
        {
            get { return _rootRegionTask; }
        }

        public Task ComponentTask
        {
            get { return _componentTask; }
        }
    }
}
