/*
 * Builds a top group of connectivity checks from an app's data object.
 */
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public interface IConnectivityTopGroupFactory
    {
        IConnectivityTopGroup Create(IConnectivityAppDto appDto);
    }
}
