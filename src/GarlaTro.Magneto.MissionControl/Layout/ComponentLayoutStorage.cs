/*
 * Tracks the current layout of each open component, grouped by application instance and keyed by
 * the component's UiKey. Register adds or overwrites entries, and GetActiveLayouts flattens them
 * into one list. As an ambassador component observer, the class forgets a layout when its
 * component closes and drops an instance's group once it is empty. Open notifications change
 * nothing. Every access locks the outer dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal sealed class ComponentLayoutStorage : IComponentLayoutStorage, IMissionControlAmbassadorComponentObserver
    {
        private readonly Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>> _appInstanceIdToComponentLayouts =
            new Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>>();

        public void Register(IEnumerable<MissionControlComponentLayout> layout)
        {
            lock (_appInstanceIdToComponentLayouts)
            {
                foreach (var componentState in layout)
                {
                    Dictionary<UiKey, MissionControlComponentLayout> componentKeyToLayout;
                    if (!_appInstanceIdToComponentLayouts.TryGetValue(componentState.ApplicationInstanceId,
                        out componentKeyToLayout))
                    {
                        componentKeyToLayout = new Dictionary<UiKey, MissionControlComponentLayout>();
                        _appInstanceIdToComponentLayouts.Add(componentState.ApplicationInstanceId, componentKeyToLayout);
                    }

                    // A later layout for the same component key replaces the earlier one; a key is
                    // never held twice.
                    componentKeyToLayout[componentState.AmbassadorComponent.ComponentKey] = componentState;
                }
            }
        }

        public IList<MissionControlComponentLayout> GetActiveLayouts()
        {
            lock (_appInstanceIdToComponentLayouts)
            {
                // Materialising with ToList inside the lock gives callers a copy of the list that
                // later registrations or closes do not alter.
                return _appInstanceIdToComponentLayouts.SelectMany(x => x.Value.Values).ToList();
            }
        }

        public Task OnOpenComponentAsync(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor)
        {
            // Nothing is recorded on open; layouts arrive only through Register.
            return ThreadingExtensions.TrueTask;
        }

        public Task<bool> OnOpenWindowComponentAsync(string applicationInstanceId, IAmbassadorWindowComponentDescriptor descriptor)
        {
            return ThreadingExtensions.TrueTask;
        }
        
        public Task OnCloseComponentAsync(string applicationInstanceId, UiKey componentKey)
        {
            // Completes synchronously after the removal, so the returned task is already finished.
            RemoveComponentLayout(applicationInstanceId, componentKey);
            return ThreadingExtensions.TrueTask;
        }

        private void RemoveComponentLayout(string applicationInstanceId, UiKey componentKey)
        {
            lock (_appInstanceIdToComponentLayouts)
            {
                Dictionary<UiKey, MissionControlComponentLayout> appInstanceLayout;
                // The group is removed only when the instance is known, the key was present, and
                // it was the last component. Unknown instances or keys leave the map unchanged.
                if (_appInstanceIdToComponentLayouts.TryGetValue(applicationInstanceId, out appInstanceLayout)
                    && appInstanceLayout.Remove(componentKey)
                    && appInstanceLayout.Count == 0)
                {
                    _appInstanceIdToComponentLayouts.Remove(applicationInstanceId);
                }
            }
        }
    }
}
