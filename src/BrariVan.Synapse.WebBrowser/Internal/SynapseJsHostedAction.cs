/*
 * Adapts one service's metadata into a hosted action that the client can call either once or as a
 * stream. The constructor builds client-side action metadata from the service metadata. Each
 * Invoke passes the raw message and invocation context to the shared invoker, together with the
 * stored service metadata and context id.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.Extensions;

using ActionKind = BrariVan.Synapse.Client.ActionKind;
using ActionMetadata = BrariVan.Synapse.Client.ActionMetadata;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	sealed class SynapseJsHostedAction : IHostedAction, IHostedStreamingAction
	{
		private readonly ISynapseJsHostedActionInvoker _synapseJsHostedActionInvoker;
		private readonly string _contextId;
		private readonly SynapseJsServiceMetadata _metadata;

		public SynapseJsHostedAction(
			SynapseJsServiceMetadata metadata,
			ISynapseJsHostedActionInvoker synapseJsHostedActionInvoker,
			string contextId)
		{
			// The references are converted to the client model once here, so Metadata stays fixed
			// for the life of the object.
			Metadata = new ActionMetadata(
				reference: metadata.ActionReference.ToClientModel(),
				inputMessageReference: metadata.InputMessageReference.ToClientModel(),
				outputMessageReference: metadata.OutputMessageReference.ToClientModel(),
				kind: metadata.Action.IsStreaming()
					? ActionKind.Stream
					: ActionKind.Action
				);
			_metadata = metadata;
			_synapseJsHostedActionInvoker = synapseJsHostedActionInvoker;
			_contextId = contextId;
		}

		public ActionMetadata Metadata { get; }

		IObservable<byte[]> IHostedStreamingAction.Invoke(byte[] message, IInvocationContext context)
		{
			return _synapseJsHostedActionInvoker.InvokeStreaming(message, context, _metadata, _contextId);
		}

		async Task<byte[]> IHostedAction.Invoke(byte[] message, IInvocationContext invocationContext)
		{
			// ConfigureAwait(false) keeps the continuation from returning to the caller's
			// synchronization context.
			return await _synapseJsHostedActionInvoker.Invoke(message, invocationContext, _metadata, _contextId).ConfigureAwait(false);
		}
	}
}
