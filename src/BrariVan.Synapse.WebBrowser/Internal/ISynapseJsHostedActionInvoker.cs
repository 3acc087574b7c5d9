/*
 * Declares two contracts: one runs a hosted action from a binary input message, either as a task
 * with a single result or as a stream of binary results, and the other delivers results,
 * completion and errors to a pending request by its string id.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Synapse.Client;

using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	interface ISynapseJsHostedActionInvoker
	{
		Task<byte[]> Invoke(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId);

		IObservable<byte[]> InvokeStreaming(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId);
	}

	interface ISynapseJsHostedActionNotificationHandler
	{
		void NotifyOnNext(string id, JToken jsonMessage);

		void NotifyOnCompleted(string id);

		void NotifyOnError(string id, Exception error);
	}
}
