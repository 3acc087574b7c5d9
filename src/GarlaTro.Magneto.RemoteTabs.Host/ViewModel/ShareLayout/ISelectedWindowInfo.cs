/*
 * Read-only description of a window chosen for sharing: its key, name, tab info and whether it has
 * a single tab.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface ISelectedWindowInfo
    {
        UiKey WindowId { get; }
        string WindowName { get; }
        ITabInfo[] Tabs { get; }
        bool IsSingleTabWindow { get; }
    }
}
