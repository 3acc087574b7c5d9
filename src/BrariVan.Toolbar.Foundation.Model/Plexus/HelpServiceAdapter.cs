/*
 * Forwards help-article requests over interop: OpenArticle gets the toolbar client, then sends the
 * article key in an OpenArticleRequest.
 */
using System.Threading.Tasks;
using Generated.BrariVan;
using Generated.BrariVan.Help;
using Google.Protobuf.WellKnownTypes;
using Plexus.Interop;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    public class HelpServiceAdapter : IHelpServiceAdapter {
        readonly IToolbarClientProvider _toolbarClientProvider;

        public HelpServiceAdapter(IToolbarClientProvider toolbarClientProvider) {
            _toolbarClientProvider = toolbarClientProvider;
        }

        public async Task OpenArticle(string articleKey) {
            // The client is fetched on each call rather than stored, so each request uses whatever
            // client the provider returns at that moment.
            var plexus = await _toolbarClientProvider.GetToolbarClient();
            await plexus.AutobahnHelpService.OpenArticle(new OpenArticleRequest {
                ArticleKey = articleKey
            });
        }
    }
}
