/*
 * An app-level group of connectivity items, with the app key and script language.
 */
namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public interface IConnectivityAppDto : IConnectivityGroupDto
    {
        string AppKey { get; }

        string ScriptLanguage { get; }
    }
}
