/*
 * Term contract: a synchronous acceptance check per app key, async read-only lists of unaccepted
 * app and general terms, per-document accept and reject, and an awaitable cache refresh.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    public interface ITermService
    {
        bool IsTermsAccepted(string appKey);

        Task<IReadOnlyArray<ITermDoc>> GetUnacceptedTerms(string appKey);
        Task<IReadOnlyArray<ITermDoc>> GetUnacceptedGeneralTerms();

        void AcceptTermSafe(ITermDoc termDoc);
        void RejectTermSafe(ITermDoc termDoc);

        Task RefreshUnacceptedTermsCache();
    }
}
