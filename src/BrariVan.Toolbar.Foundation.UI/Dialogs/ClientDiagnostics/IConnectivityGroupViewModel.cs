namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    /// <summary>
    /// A titled subgroup row in the diagnostics tree.
    /// </summary>
    public interface IConnectivityGroupViewModel : IConnectivityItemViewModel
    {
    }
}
