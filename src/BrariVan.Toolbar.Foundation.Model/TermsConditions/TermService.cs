/*
 * Tracks which terms and conditions are still pending for each application key, and turns them
 * into local documents. RefreshUnacceptedTermsCache replaces the shared cache contents with the
 * server's list, and the other methods read or update that cache. GetUnacceptedTerms downloads
 * each pending term, drops those the server already counts as accepted, and saves the rest through
 * the document factory. Accepting or rejecting a term sends the decision to the server without
 * waiting for the reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.TermsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using Tuple = System.Tuple;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
	internal class TermService : ITermService
	{
		private static readonly ILog Log = LogManager.GetLogger<TermService>();
		private readonly IUnacceptedTermsCache _unacceptedTermsCache;
		private readonly ITermsServiceClient _termsServiceClient;
		private readonly ITermDocFactory _termDocFactory;

		private const string GeneralTermAppKey = "general_tc";

		public TermService(ITermsServiceClient termsServiceClient, IUnacceptedTermsCache unacceptedTermsCache, ITermDocFactory termDocFactory)
		{
			Argument.RequireNotNull(termDocFactory, nameof(termDocFactory));
			Argument.RequireNotNull(unacceptedTermsCache, nameof(unacceptedTermsCache));
			Argument.RequireNotNull(termsServiceClient, nameof(termsServiceClient));

			_termsServiceClient = termsServiceClient;
			_unacceptedTermsCache = unacceptedTermsCache;
			_termDocFactory = termDocFactory;
		}

		public bool IsTermsAccepted(string appKey)
		{
			// True when the cache lists no pending terms for the key; no server call is made.
			return !_unacceptedTermsCache.GetUnacceptedTerms(appKey).Any();
		}


		public async Task<IReadOnlyArray<ITermDoc>> GetUnacceptedTerms(string appKey)
		{
			Log.DebugFormat("Checking unaccepted terms for app {0}.", appKey);

			var unacceptedTerms = _unacceptedTermsCache.GetUnacceptedTerms(appKey).ToArray();
			if (!unacceptedTerms.Any())
			{
				Log.DebugFormat("All terms for app '{0}' are accepted.", appKey);
				return ReadOnlyArray<ITermDoc>.Empty;
			}

			Log.DebugFormat("Loading unaccepted term documents for app '{0}'.", appKey);

			// All downloads run at once; if any one fails, the awaited WhenAll throws, and no term
			// is marked or returned.
			var items = await Task.WhenAll(unacceptedTerms.Select(DownloadTermsItemContent));
			// Item2 is the server's accepted flag, so terms accepted elsewhere are cleared from
			// the cache here. For example, three pending terms with one already accepted yield two
			// documents.
			foreach (Tuple<TermDocInfo, bool, byte[]> tuple in items.Where(tuple => tuple.Item2))
			{
				_unacceptedTermsCache.MarkAsAccepted(tuple.Item1.TermVersionId);
			}
			var result = items
				.Where(tuple => !tuple.Item2)
				.Select(pair => _termDocFactory.Create(pair.Item1, pair.Item3))
				.ToReadOnlyArray();

			Log.InfoFormat("Loaded {0} unaccepted term documents for app '{1}'.", result.Length, appKey);

			return result;
		}

		private async Task<Tuple<TermDocInfo, bool, byte[]>> DownloadTermsItemContent(TermDocInfo termDocInfo)
		{
			var term =await _termsServiceClient.DownloadTermsToAccept(termDocInfo.TermVersionId);
			return Tuple.Create(termDocInfo, term.Accepted , term.Content);
		}

		public Task<IReadOnlyArray<ITermDoc>> GetUnacceptedGeneralTerms()
		{
			return GetUnacceptedTerms(GeneralTermAppKey);
		}

		public void AcceptTermSafe(ITermDoc termDoc)
		{
			Log.DebugFormat("Accepting term: {0}.", termDoc);
            ScheduleTermConfirmation(termDoc);
			// The cache is updated at once, whatever the server call later returns, so this term
			// stops counting as pending.
			_unacceptedTermsCache.MarkAsAccepted(termDoc.TermVersionId);
			Log.InfoFormat("Term accepted: {0}.", termDoc);
		}

		public void RejectTermSafe(ITermDoc termDoc)
		{
			Log.DebugFormat("Rejecting term: {0}.", termDoc);
			// Rejection leaves the cache untouched, so the term stays pending and can be offered
			// again.
			ScheduleTermRejection(termDoc); 
			Log.DebugFormat("Term rejected: {0}.", termDoc);
		}

		public async Task RefreshUnacceptedTermsCache()
		{
			Log.InfoFormat("Retrieving list of Terms and Conditions to accept from the server for Toolbar and all apps...");

			var termsToAccept = await _termsServiceClient.GetAllTermsToAccept().ConfigureAwait(false);
			// Because of ConfigureAwait(false), the cache may be set from a pool thread instead of
			// the caller's context.
			_unacceptedTermsCache.SetUnacceptedTerms(termsToAccept);

			var termsToAcceptLog = string.Join(", ", termsToAccept.Select(t => t));
			Log.InfoFormat("Retrieved {0} term and conditions to accept: {1}", termsToAccept.Length, termsToAcceptLog);
		}

		private void ScheduleTermConfirmation(ITermDoc termDoc)
		{
			// The try only sees exceptions thrown while starting the server call; the returned
			// task is handed to TaskHelper.IgnoreAwait and is not awaited.
			try
			{
				TaskHelper.IgnoreAwait(_termsServiceClient.AcceptTermAsync(termDoc.TermVersionId));
	            
                Log.InfoFormat("User has accepted term");
            }
            catch (Exception ex)
            {
                Log.Error($"Exception while accepting term on server", ex);
            }
        }

        private void ScheduleTermRejection(ITermDoc termDoc)
        {
            try
            {
				TaskHelper.IgnoreAwait(_termsServiceClient.RejectTermAsync(termDoc.TermVersionId));
            }
            catch (Exception ex)
            {
                Log.Error($"Exception while rejecting term on server", ex);
            }
		}

    }
}
