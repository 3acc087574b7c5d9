/*
 * Exposes email masking to Plexus callers by delegating to WebssoIdMasker.MaskWebSsoId.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using static Generated.BrariVan.UtilitiesService;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Plexus Api implementation for Toolbar utilities service <see cref="IUtilitiesServiceExposedImplementation"/>.
    /// </summary>
    internal class UtilitiesServiceImpl : IUtilitiesServiceImpl,
        IMaskEmailImpl
    {
        public Task<MaskEmailResponse> MaskEmail(MaskEmailRequest request, MethodCallContext context)
        {
            // Runs synchronously and returns an already completed task; the request's
            // OriginalEmail is passed on as received.
            var maskedEmail = WebssoIdMasker.MaskWebSsoId(request.OriginalEmail);
            return Task.FromResult(new MaskEmailResponse
            {
                MaskedEmail = maskedEmail
            });        
        }
    }
}
