/*
 * Supplies per-window layouts for a request, either as an ongoing observable or as a single async
 * response.
 */
using System;
using System.Threading.Tasks;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal interface IPlexusPerWindowLayoutProvider
    {
        IObservable<PerWindowLayoutResponse> GetLayoutObservable(PerWindowLayoutRequest request);
        Task<PerWindowLayoutResponse> GetLayout(PerWindowLayoutRequest request);
    }
}
