/*
 * Local string storage for the whole terms list and for single terms keyed by term version id.
 */
namespace BrariVan.Toolbar.DataAccess.TermsService
{
    public interface ITermsLocalStorage
    {
        void StoreAllTerms(string allTermsString);

        string LoadAllTerms();

        void StoreTerm(int termVersionId, string termString);

        string LoadTerm(int termVersionId);

        void RemoveTerm(int termVersionId);
    }
}
