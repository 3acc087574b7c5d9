/*
 * Adds and removes components identified by their UI keys.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    interface IManagedComponentsBag
    {
        void AddComponent(UiKey componentKey);

        void RemoveComponent(UiKey componentKey);
    }
}
