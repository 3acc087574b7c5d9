using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host
{
    /// <summary>
    /// UI keys the remote tabs host registers its factories under. The remote view host factory's key
    /// is the entry point id Mission Control's layout controller reads back for remote views.
    /// </summary>
    internal static class WellKnownUiKeys
    {
        public static readonly UiKey RemoteViewHostFactoryKey = UiKey.Create("RemoteViewHostFactoryKey");
    }
}
