/*
 * Internal cache that returns unaccepted TermDocInfo per app key, is set from ITermInfo items, and
 * marks one version id as accepted.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.TermsService;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    internal interface IUnacceptedTermsCache
    {
        IEnumerable<TermDocInfo> GetUnacceptedTerms(string appKey);

        void SetUnacceptedTerms(IEnumerable<ITermInfo> terms);

        void MarkAsAccepted(int termVersionId);
    }
}
