/*
 * Looks up UI components: the entry point behind a component key through the try pattern, and an
 * application's components, either all of them or only those with one factory key.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IUiComponentRepository
    {
        bool TryGetComponentEntryPoint(ComponentKey componentKey, out DesktopShellApplicationEntryPointInstanceDto descriptor);
        IComponent[] GetComponentsByFactoryKey(DesktopShellApplicationInstanceDto application, UiKey factoryKey);
        IComponent[] GetApplicationComponents(DesktopShellApplicationInstanceDto application);
    }
}
