using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Keeps the components each build run registers, with the root region each one lands in, and
    /// answers the root building completion prerequisite: for a root region key it completes once
    /// every component registered so far under that root has been built (or failed to build).
    /// </summary>
    internal sealed class UiBuildComponentRegistry : IUiBuildComponentRegistry, IKeyedPrerequisiteProvider<UiKey, Nothing>
    {
        private readonly TaskFactory _taskFactory;
        private readonly List<BuildingComponentDescriptor> _descriptors = new List<BuildingComponentDescriptor>();

        public UiBuildComponentRegistry(TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _taskFactory = taskFactory;
        }

        public void RegisterBuildingComponents(BuildingComponentDescriptor[] descriptors)
        {
            Guard.ArgumentIsNotNull(descriptors, nameof(descriptors));

            lock (_descriptors)
            {
                _descriptors.AddRange(descriptors.Where(d => d != null && d.RootRegionTask != null && d.ComponentTask != null));
            }
        }

        public Task<Nothing> GetValueAsync(IKeyedPrerequisite<UiKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            BuildingComponentDescriptor[] descriptors;
            lock (_descriptors)
            {
                descriptors = _descriptors.ToArray();
            }

            if (descriptors.Length == 0)
            {
                return Nothing.Default.FromValue();
            }

            // The root region of a component is known only once its root task completes, so the
            // components of the asked root are picked after all root tasks have finished.
            return _taskFactory.ContinueWhenAll(
                    descriptors.Select(d => (Task)d.RootRegionTask).ToArray(),
                    _ =>
                    {
                        Task[] componentTasks = descriptors
                            .Where(d => d.RootRegionTask.Status == TaskStatus.RanToCompletion && Equals(d.RootRegionTask.Result, prerequisite.Key))
                            .Select(d => d.ComponentTask)
                            .ToArray();

                        return componentTasks.Length == 0
                            ? Nothing.Default.FromValue()
                            : _taskFactory.ContinueWhenAll(componentTasks, __ => Nothing.Default);
                    })
                .Unwrap();
        }
    }
}
