/*
 * Sends hosted-action calls out over an outbox transport and routes the replies back to the
 * caller. Each subscription creates a fresh GUID id and stores its observer and metadata in a
 * concurrent dictionary. A scheduled task then converts the binary input to JSON and sends an
 * InvokeActionMessage. Replies arrive through the Notify methods by that id: NotifyOnNext converts
 * the JSON back to bytes and emits it, while completion, error or disposal of the subscription
 * removes the entry.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;
using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.Message;

using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	sealed class SynapseJsHostedActionInvoker : ISynapseJsHostedActionInvoker, ISynapseJsHostedActionNotificationHandler
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseJsHostedActionInvoker));

		private readonly IOutboxTransport _transport;
		private readonly ISynapseJsMessageTranslator _messageTranslator;
		private readonly IJsonSerializer _serialiser;
		/// <summary>
		/// Keyed by the per-subscription GUID. An entry lives from subscription until completion,
		/// error or disposal, and replies for ids that are not present are dropped.
		/// </summary>
		private readonly ConcurrentDictionary<string, ActiveRequest> _activeRequests = new ConcurrentDictionary<string, ActiveRequest>();

		public SynapseJsHostedActionInvoker(IOutboxTransport transport, IJsonSerializer serialiser, ISynapseJsMessageTranslator messageTranslator)
		{
			_transport = transport;
			_serialiser = serialiser;
			_messageTranslator = messageTranslator;
		}

		public Task<byte[]> Invoke(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId)
		{
			// ToTask completes with the last value emitted before completion, so a reply must be
			// followed by NotifyOnCompleted before the task finishes; a completion with no value
			// faults the task.
			return InvokeInternal("invoke", inputMessage, invocationContext, metadata, contextId).ToTask();
		}

		public IObservable<byte[]> InvokeStreaming(byte[] inputMessage, IInvocationContext invocationContext, SynapseJsServiceMetadata metadata, string contextId)
		{
			return InvokeInternal("subscribe", inputMessage, invocationContext, metadata, contextId);
		}

		public void NotifyOnNext(string id, JToken jsonMessage)
		{
			ActiveRequest activeRequest;
			// TryGetValue rather than TryRemove, because a stream may deliver many values for one
			// id.
			if (!_activeRequests.TryGetValue(id, out activeRequest))
			{
				// there's no active request, ignore the response
				return;
			}

			try
			{
				if (jsonMessage == null)
				{
					throw new ArgumentNullException(nameof(jsonMessage));
				}
				var objectJson = jsonMessage as JObject;
				if (objectJson == null)
				{
					throw new ArgumentException($"Json of type 'Object' expected, but '{jsonMessage.Type}' provided", nameof(jsonMessage));
				}

				var message = _messageTranslator.Convert(objectJson, activeRequest.Metadata.OutputMessageReference);
				activeRequest.Observer.OnNext(message);
			}
			catch (Exception ex)
			{
				// A malformed reply faults the caller's stream and is also rethrown to whoever
				// delivered it; removing the entry is left to disposal of the subscription.
				activeRequest.Observer.OnError(ex);
				throw;
			}
		}

		public void NotifyOnCompleted(string id)
		{
			ActiveRequest activeRequest;
			// TryRemove makes a late or repeated completion for the same id find nothing, so it is
			// ignored.
			if (!_activeRequests.TryRemove(id, out activeRequest))
			{
				// there's no active request, ignore the response
				return;
			}
			activeRequest.Observer.OnCompleted();
		}

		public void NotifyOnError(string id, Exception error)
		{
			ActiveRequest activeRequest;
			if (!_activeRequests.TryRemove(id, out activeRequest))
			{
				// there's no active request, ignore the response
				return;
			}
			activeRequest.Observer.OnError(error);
		}

		private IObservable<byte[]> InvokeInternal(
			string functionName,
			byte[] inputMessage,
			IInvocationContext invocationContext,
			SynapseJsServiceMetadata metadata,
			string contextId)
		{
			return Observable.Create<byte[]>(observer =>
			{
				var id = Guid.NewGuid().ToString();

				Log.InfoFormat("Invoking hosted action {0} ({1})", metadata.ActionReference, id);

				// register a callback to be notified about hosted action response
				if (!_activeRequests.TryAdd(id, new ActiveRequest(observer, metadata)))
				{
					throw new InvalidOperationException();
				}

				// The id is registered before the send, so a fast reply still finds its entry; the
				// send is scheduled rather than awaited, so subscription returns at once.
				Task.Factory.ScheduleOnThreadPool(async () =>
				{
					// send the request to the toolbar
					try
					{
						// The binary input is re-encoded as JSON with the input reference, and the
						// invocation context is serialized separately, so the message carries both
						// as JSON strings.
						var jsonMessage = _messageTranslator.Convert(inputMessage, metadata.InputMessageReference);
						var inputMessageJson = jsonMessage.ToString();
						var invocationContextDto = invocationContext.ToDto();
						var invocationContextJson = _serialiser.SerializeToString(invocationContextDto, false);
						var invokeActionMessage = new InvokeActionMessage(contextId, id, functionName, inputMessageJson, metadata.ActionReference, metadata.Action, invocationContextJson);
						await _transport.SendAsync(invokeActionMessage);
					}
					catch (Exception ex)
					{
						// Conversion or send failures fault the caller's observable instead of
						// being lost inside the scheduled task.
						observer.OnError(ex);
					}
				});

				return Disposable.Create(() =>
				{
					OnSubscriptionDisposed(id);
				});
			});
		}

		/// <summary>
		/// Runs when the subscriber disposes, which stops replies to an abandoned request;
		/// TryRemove makes a second removal harmless.
		/// </summary>
		private void OnSubscriptionDisposed(string id)
		{
			ActiveRequest discard;
			_activeRequests.TryRemove(id, out discard);
		}

		private sealed class ActiveRequest
		{
			public ActiveRequest(IObserver<byte[]> observer, SynapseJsServiceMetadata metadata)
			{
				Observer = observer;
				Metadata = metadata;
			}

			public IObserver<byte[]> Observer { get; }

			public SynapseJsServiceMetadata Metadata { get; }
		}
	}
}
