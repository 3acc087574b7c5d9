/*
 * Term document contract made of a version id and a document path.
 */
namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    public interface ITermDoc
    {
        int TermVersionId { get; }

        string DocumentPath { get; }
    }
}
