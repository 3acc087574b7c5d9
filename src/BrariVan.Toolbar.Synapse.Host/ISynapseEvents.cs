/*
 * Exposes EventMessage1 values as an observable stream.
 */
using System;

using BrariVan.Synapse;

namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseEvents
    {
        IObservable<EventMessage1> GetEventStream();
    }
}
