/*
 * Exposes the whole per-window layout both as a stream and as a current snapshot.
 */
using System;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;

internal interface IWholePerWindowLayoutProvider
{
    IObservable<PerWindowLayoutResponse> GetLayoutStream();
    PerWindowLayoutResponse GetCurrentLayout();
}
