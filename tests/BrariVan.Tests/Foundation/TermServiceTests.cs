/*
 * Runs TermService against TermsServer and TermDocs. TermsServer lists fixed terms, downloads each
 * one as a single byte or as already accepted, and records accept and reject calls. TermDocs
 * records each document it is asked to make. A refresh fills UnacceptedTermsCache from the list,
 * fetching unaccepted terms downloads them and turns them into documents, and IsTermsAccepted
 * reads the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.TermsService;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using Xunit;
using TermInfo = BrariVan.Toolbar.DataAccess.TermsService.TermInfo;

namespace BrariVan.Tests.Foundation
{
    // Terms to accept: the server's list fills the unaccepted-terms cache, an app's pending terms are
    // downloaded as documents, and acceptance clears them locally.
    public class TermServiceTests
    {
        [Fact]
        public async Task Pending_terms_of_an_app_come_as_documents_and_those_the_server_already_accepted_are_cleared()
        {
            // general_tc and GENERAL_TC differ only in case, and both are expected among the
            // general terms. The term for other is not.
            var server = new TermsServer(new TermInfo { TermVersionId = 1, AppKey = "general_tc", DocType = "pdf" },
                new TermInfo { TermVersionId = 2, AppKey = "GENERAL_TC", DocType = "html" },
                new TermInfo { TermVersionId = 3, AppKey = "other", DocType = "pdf" });
            // Downloading term 2 returns Term.AcceptedTerm instead of content.
            server.AcceptedOnServer.Add(2);
            var docs = new TermDocs();
            var service = new TermService(server, new UnacceptedTermsCache(), docs);

            await service.RefreshUnacceptedTermsCache();
            var pending = await service.GetUnacceptedGeneralTerms();

            // Only term 1 is pending: term 2 was accepted on the server and term 3 belongs to
            // another app.
            Assert.Equal(new[] { 1 }, pending.Select(doc => doc.TermVersionId).ToArray());
            // One document, for term 1 as pdf. Term 2 gets none.
            Assert.Equal(new[] { "1:pdf" }, docs.Created);
            Assert.False(service.IsTermsAccepted("general_tc"));
            Assert.False(service.IsTermsAccepted("other"));
            // An app with no listed terms counts as accepted.
            Assert.True(service.IsTermsAccepted("unknown"));
        }

        [Fact]
        public async Task Accepting_clears_the_term_locally_even_when_the_server_fails_and_rejecting_keeps_it()
        {
            var server = new TermsServer(new TermInfo { TermVersionId = 7, AppKey = "app", DocType = "pdf" },
                new TermInfo { TermVersionId = 8, AppKey = "app2", DocType = "pdf" });
            // Every accept call then returns a faulted task.
            server.AcceptFails = true;
            var service = new TermService(server, new UnacceptedTermsCache(), new TermDocs());
            await service.RefreshUnacceptedTermsCache();

            // The results are checked right after these calls, so the local cache is already
            // updated when they return, even though the accept failed on the server.
            service.AcceptTermSafe((await service.GetUnacceptedTerms("app")).Single());
            service.RejectTermSafe((await service.GetUnacceptedTerms("app2")).Single());

            Assert.True(service.IsTermsAccepted("app"));
            Assert.False(service.IsTermsAccepted("app2"));
            // Both server calls are made, in this order.
            Assert.Equal(new[] { "accept 7", "reject 8" }, server.Calls);
        }

        private sealed class TermsServer : ITermsServiceClient
        {
            private readonly ITermInfo[] _terms;

            public TermsServer(params ITermInfo[] terms)
            {
                _terms = terms;
            }

            public HashSet<int> AcceptedOnServer { get; } = new HashSet<int>();
            public bool AcceptFails { get; set; }
            public List<string> Calls { get; } = new List<string>();

            public Task<ITermInfo[]> GetAllTermsToAccept() => Task.FromResult(_terms);

            /// <summary>
            /// A term accepted on the server downloads as Term.AcceptedTerm. Any other term
            /// downloads as one byte holding its id.
            /// </summary>
            public Task<Term> DownloadTermsToAccept(int termVersionId) =>
                Task.FromResult(AcceptedOnServer.Contains(termVersionId) ? Term.AcceptedTerm : Term.Create(new byte[] { (byte)termVersionId }));

            public Task AcceptTermAsync(int termVersionId)
            {
                Calls.Add("accept " + termVersionId);
                // The failure comes as a faulted task, not a thrown exception, after the call has
                // been recorded.
                return AcceptFails ? Task.FromException(new InvalidOperationException("server down")) : Task.CompletedTask;
            }

            public Task RejectTermAsync(int termVersionId)
            {
                Calls.Add("reject " + termVersionId);
                return Task.CompletedTask;
            }
        }

        private sealed class TermDocs : ITermDocFactory
        {
            public List<string> Created { get; } = new List<string>();

            public ITermDoc Create(TermDocInfo termDocInfo, byte[] termsContent)
            {
                // Recorded as "id:type", for example "1:pdf".
                Created.Add(termDocInfo.TermVersionId + ":" + termDocInfo.TermDocType);
                return new TermDoc(termDocInfo.TermVersionId, "terms" + termDocInfo.TermVersionId);
            }
        }
    }
}
