/*
 * Identifies a term version together with its app key and document type.
 */
namespace BrariVan.Toolbar.DataAccess.TermsService
{
    public interface ITermInfo
    {
        int TermVersionId { get; }
        string AppKey { get; }
        string DocType { get; }
    }
}
