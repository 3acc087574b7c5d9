using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Runs actions that a page hosts, using binary messages in both directions.
    /// </summary>
    internal interface ISynapseJsHostedActionInvoker
    {
        Task<byte[]> Invoke(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId);
        /// <summary>
        /// For streaming actions, results arrive one message at a time.
        /// </summary>
        IObservable<byte[]> InvokeStreaming(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId);
    }
}
