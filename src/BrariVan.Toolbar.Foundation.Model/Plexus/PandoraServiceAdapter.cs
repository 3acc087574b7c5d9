/*
 * Forwards a bring-to-front request to the toolbar's Plexus client. Each call asks the client
 * provider for a client, awaits it, and then calls BringToFront on its PandoraService with an
 * empty protobuf message.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using Generated.BrariVan.Pandora;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{    
    /// <summary>
    /// This class is used as an adapter between NY Magneto's and NY Model's APIs
    /// </summary>
    [ManualRegistration]
    public class PandoraServiceAdapter : IPandoraServiceAdapter
    {
        private readonly IToolbarClientProvider _toolbarClientProvider;

        public PandoraServiceAdapter(IToolbarClientProvider toolbarClientProvider)
        {
            _toolbarClientProvider = toolbarClientProvider;
        }

        public async Task BringToFront() 
        {
            // The client is fetched again on every call rather than kept in a field.
            var toolbarClient = await _toolbarClientProvider.GetToolbarClient();
            await toolbarClient.PandoraService.BringToFront(new Google.Protobuf.WellKnownTypes.Empty());
        }
    }
}
