/*
 * Disposable connection that invokes a service with a JSON object as input and gets an observable
 * of JSON object results. It also discovers services by input message, by input and output
 * messages, by action, by application or by a full query.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal interface ISynapseJsConnection : IDisposable
    {
        IObservable<JObject> Invoke(SynapseJsServiceMetadata synapseServiceMetadata, JObject inputData);
        Task<SynapseJsDiscoveryResult[]> Discover(IMessageReference inputMessageReference);
        Task<SynapseJsDiscoveryResult[]> Discover(IMessageReference inputMessageReference, IMessageReference outputMessageReference);
        Task<SynapseJsDiscoveryResult[]> Discover(IActionReference actionReference);
        Task<SynapseJsDiscoveryResult[]> Discover(IApplicationReference applicationReference);
        Task<SynapseJsDiscoveryResult[]> Discover(SynapseJsDiscoveryQuery query);
    }
}
