/*
 * Caches the terms a user has not accepted yet, in two maps. One maps term version ids to document
 * types; the other maps app keys, compared case-insensitively, to the term version ids each app
 * needs. SetUnacceptedTerms replaces both maps. MarkAsAccepted removes an id only from the id map,
 * and GetUnacceptedTerms drops ids that are no longer in it.
 */
namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.DataAccess.TermsService;

    internal class UnacceptedTermsCache : IUnacceptedTermsCache
    {
        private readonly ConcurrentDictionary<int, string> _unacceptedTermsVersionIds = new ConcurrentDictionary<int, string>();
        private readonly ConcurrentDictionary<string, int[]> _appsDictionary = new ConcurrentDictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A lazy iterator, so the lookups run only when the result is enumerated. An unknown app
        /// yields nothing, and ids marked as accepted are skipped even though the app's array still
        /// lists them.
        /// </summary>
        public IEnumerable<TermDocInfo> GetUnacceptedTerms(string appKey)
        {
            int[] termVersionIds = null;
            if (_appsDictionary.TryGetValue(appKey, out termVersionIds))
            {
                foreach (var termVersionId in termVersionIds)
                {
                    string docType = null;
                    if (_unacceptedTermsVersionIds.TryGetValue(termVersionId, out docType))
                    {
                        yield return new TermDocInfo(termVersionId, docType);
                    }
                }
            }
        }

        public void SetUnacceptedTerms(IEnumerable<ITermInfo> terms)
        {
            // Both maps are emptied first, so terms from an earlier call never survive, and an
            // empty input leaves the cache empty.
            _unacceptedTermsVersionIds.Clear();
            _appsDictionary.Clear();

            var grouping = terms.GroupBy(info => info.AppKey, StringComparer.OrdinalIgnoreCase);
            foreach (var group in grouping)
            {
                var appKey = group.Key;

                foreach (var termInfo in group)
                {
                    // When the same id appears under several apps, the document type from the last
                    // entry processed wins.
                    _unacceptedTermsVersionIds[termInfo.TermVersionId] = termInfo.DocType;
                }
                // Distinct keeps each id once per app; for example, ids [4, 4, 9] are stored as
                // [4, 9].
                _appsDictionary[appKey] = @group.Select(info => { return info.TermVersionId; }).Distinct().ToArray();
            }
        }


        /// <summary>
        /// Removing the id hides the term from every app that lists it. An id that is unknown or
        /// already removed is ignored.
        /// </summary>
        public void MarkAsAccepted(int termVersionId)
        {
            string docType;
            _unacceptedTermsVersionIds.TryRemove(termVersionId, out docType);
        }
    }
}
