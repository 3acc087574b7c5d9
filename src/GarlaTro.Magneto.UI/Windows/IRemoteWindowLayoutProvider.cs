/*
 * Looks up a RemoteAreaLayout asynchronously, keyed by three UiKeys: the area, the window
 * component and the content component.
 */
using BrariVan.Shell.Contracts.Modularity;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IRemoteWindowLayoutProvider
    {
        Task<RemoteAreaLayout> GetRemoteAreaLayout(UiKey areaId, UiKey windowComponentKey, UiKey contentComponentKey);
    }
}
