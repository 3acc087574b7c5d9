/*
 * Describes one UI component: its key, its region, owner, factory and correlation keys, whether it
 * came from a saved layout, and the application and entry point instances it belongs to.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.Components
{
    internal interface IComponent
    {
        ComponentKey ComponentKey { get; }
        UiKey RegionKey { get; }
        UiKey OwnerKey { get; }
        UiKey FactoryKey { get; }
        UiKey CorrelationId { get; }
        bool IsRestoredFromLayout { get; }

        string ApplicationInstanceId { get; }
        DesktopShellApplicationInstanceDto Application { get; }
        DesktopShellEntryPointInstanceDto EntryPoint { get; }
        DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPoint { get; }
    }
}
