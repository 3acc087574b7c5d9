/*
 * Connects JavaScript running in a browser page to a Synapse connection. Most public entry points
 * take a JSON string and pass it to HandleRequest, which deserializes a request DTO and runs the
 * matching *Internal handler on the thread pool. It then streams that handler's values, error and
 * completion back as notification messages tagged with the context id. Configure must finish
 * first: it stores the context id, sends proxy definitions for the imported services and installs
 * the connection, and until then Connection throws. Live subscriptions are kept by request id in
 * _activeRequests so that DisposeRequest, completion, error and Dispose can end them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;
using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.Message;
using Newtonsoft.Json.Linq;
using BrokerReference = BrariVan.Synapse.Model.References.BrokerReference;
using DiscoverByApplicationRequestDto = BrariVan.Synapse.WebBrowser.Internal.JsonSerialization.DiscoverByApplicationRequestDto;
using DiscoverByInputAndOutputRequestDto = BrariVan.Synapse.WebBrowser.Internal.JsonSerialization.DiscoverByInputAndOutputRequestDto;
using DiscoverByInputRequestDto = BrariVan.Synapse.WebBrowser.Internal.JsonSerialization.DiscoverByInputRequestDto;
using MessageReference = BrariVan.Synapse.Model.References.MessageReference;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	internal sealed class SynapseJsContext : ISynapseJsContext
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof (SynapseJsContext));
		/// <summary>
		/// Shared value sent as the single result of a Configure request, so the page sees success
		/// without a payload.
		/// </summary>
		private static readonly JObject EmptyJObject = new JObject();

		private readonly IOutboxTransport _transport;
		private readonly IJsonSerializer _jsonSerializer;

		private readonly ISynapseJsMetadataService _metadataService;
		private readonly ISynapseJsConnectionFactory _connectionFactory;
		private readonly ISynapseJsHostedActionNotificationHandler _hostedActionNotificationHandler;
		/// <summary>
		/// Set by ConfigureInternal and stamped on every outgoing message; it stays null until
		/// Configure has run.
		/// </summary>
		private string _contextId;

		/// <summary>
		/// Maps a request id to the SerialDisposable holding its subscription. DisposeRequest,
		/// PushError, PushCompleted and Dispose each remove an entry with TryRemove, so only the
		/// caller that wins the removal disposes it.
		/// </summary>
		private readonly ConcurrentDictionary<string, IDisposable> _activeRequests = new ConcurrentDictionary<string, IDisposable>();
		/// <summary>
		/// Volatile because ConfigureInternal writes it on a pool thread while handlers on other
		/// threads read it; replacements go through Interlocked.Exchange.
		/// </summary>
		private volatile ISynapseJsConnection _connection;

		public SynapseJsContext(IOutboxTransport transport, IJsonSerializer jsonSerializer, ISynapseJsMetadataService metadataService, ISynapseJsConnectionFactory connectionFactory, ISynapseJsHostedActionNotificationHandler hostedActionNotificationHandler)
		{
			_transport = transport;
			_jsonSerializer = jsonSerializer;
			_metadataService = metadataService;
			_connectionFactory = connectionFactory;
			_hostedActionNotificationHandler = hostedActionNotificationHandler;
		}

		private ISynapseJsConnection Connection
		{
			get
			{
				// Reads the field once, so the null check and the returned value refer to the same
				// instance even if Dispose clears the field meanwhile.
				ISynapseJsConnection connection = _connection;
				if (connection == null)
					throw new InvalidOperationException("Connection is not initialized");
				return connection;
			}
		}

		public void Configure(string configuration)
		{
			HandleRequest<ConfigurationRequestDto>("Configure", configuration, ConfigureInternal);
		}

		public void Invoke(string parameters)
		{
			HandleRequest<InvocationRequestDto>("Invoke", parameters, InvokeInternal);
		}

		public void DiscoverByApplication(string parameters)
		{
			HandleRequest<DiscoverByApplicationRequestDto>("DiscoverByApplication", parameters, DiscoverByApplicationInternal);
		}

		public void DiscoverByAction(string parameters)
		{
			HandleRequest<DiscoverByActionRequestDto>("DiscoverByAction", parameters, DiscoverByActionInternal);
		}

		public void DiscoverByInput(string parameters)
		{
			HandleRequest<DiscoverByInputRequestDto>("DiscoverByInput", parameters, DiscoverByInputInternal);
		}

		public void DiscoverByInputOutput(string parameters)
		{
			HandleRequest<DiscoverByInputAndOutputRequestDto>("DiscoverByInputOutput", parameters, DiscoverByInputAndOutputInternal);
		}

		public void Discover(string parameters)
		{
			HandleRequest<DiscoveryRequestDto>("Discover", parameters, DiscoverInternal);
		}

		public void DisposeRequest(string parameters)
		{
			Log.TraceFormat("Handling DisposeRequest({0})", parameters);
			// Handled synchronously rather than through HandleRequest; an unknown or already
			// finished request id is ignored.
			var disposeRequest = _jsonSerializer.Deserialize<DisposeRequestDto>(parameters);
			if (_activeRequests.TryRemove(disposeRequest.RequestId, out var subscription))
				subscription.Dispose();
		}

		public void NotifyOnNext(string parameters)
		{
			Log.TraceFormat("Handling NotifyOnNext({0})", parameters);
			var notification = _jsonSerializer.Deserialize<OnNextNotificationDto>(parameters);
			// The NotifyOn* methods carry the results of an action hosted in the page back to
			// .NET, keyed by request id.
			_hostedActionNotificationHandler.NotifyOnNext(notification.RequestId, notification.Data);
		}

		public void NotifyOnError(string parameters)
		{
			Log.TraceFormat("Handling NotifyOnError({0})", parameters);
			var notification = _jsonSerializer.Deserialize<OnErrorNotificationDto>(parameters);
			// The JavaScript side reports only a message text, so it is wrapped in an exception
			// for the .NET observer.
			_hostedActionNotificationHandler.NotifyOnError(notification.RequestId, new InvalidOperationException("Exception while executing javascript: " + notification.Message));
		}

		public void NotifyOnCompleted(string parameters)
		{
			Log.TraceFormat("Handling NotifyOnCompleted({0})", parameters);
			var notification = _jsonSerializer.Deserialize<OnCompleteNotificationDto>(parameters);
			_hostedActionNotificationHandler.NotifyOnCompleted(notification.RequestId);
		}

		public void LogInfo(string message)
		{
			if (Log.IsInfoEnabled)
				Log.Info(message);
		}

		public void LogWarning(string message)
		{
			if (Log.IsWarnEnabled)
				Log.Warn(message);
		}

		public void LogError(string message, string stackTrace)
		{
			if (Log.IsErrorEnabled)
				Log.ErrorFormat("{0}\n{1}", message, stackTrace);
		}

		#region API

		public void Dispose()
		{
			Log.Info("Disposing");

			// Keys is a snapshot, so the loop is not disturbed by concurrent removals; TryRemove
			// skips entries already taken by PushError or PushCompleted.
			ICollection<string> keys = _activeRequests.Keys;
			Log.InfoFormat("Disposing {0} active requests", keys.Count.ToString());
			foreach (var key in keys)
				if (_activeRequests.TryRemove(key, out var subscription))
					subscription.Dispose();

			// Clearing the field atomically means a second Dispose finds null and does nothing,
			// and later Connection reads throw.
			ISynapseJsConnection connection = Interlocked.Exchange(ref _connection, null);
			if (connection != null)
			{
				Log.Info("Disposing Synapse connection");
				connection.Dispose();
			}

			Log.Info("Disposed");
		}

		private IObservable<JObject> ConfigureInternal(ConfigurationRequestDto dto)
		{
			// The async overload of Observable.Create passes a token that is cancelled when the
			// subscription is disposed, which also cancels the pending connect; when the body
			// returns, the observer is completed.
			return Observable.Create<JObject>(
				async (IObserver<JObject> observer, CancellationToken cancellationToken) =>
				{
					_contextId = dto.ContextId;

					IApplicationReference appReference = dto.ApplicationReference.ToMetadataModel();
					// The connect starts before proxy generation, so both run in parallel; it is
					// awaited only after the proxies have been sent.
					Task<ISynapseJsConnection> connectTask = Task.Factory.ScheduleOnThreadPool(() => _connectionFactory.Connect(appReference, _contextId, cancellationToken), cancellationToken);

					ServiceDto[] servicesDto = _metadataService.GetImportedServices(appReference).Select(x => x.ToDto()).ToArray();
					Log.InfoFormat("Configuring proxies for {0} services imported by {1}", servicesDto.Length, appReference);
					string generatedMessage = _jsonSerializer.SerializeToString(servicesDto);

					var outMessage = new GenerateProxiesMessage(_contextId, generatedMessage);
					await _transport.SendAsync(outMessage);

					ISynapseJsConnection connection = await connectTask.ConfigureAwait(false);
					// A connection from an earlier Configure is swapped out and disposed.
					Interlocked.Exchange(ref _connection, connection)?.Dispose();
				
					// ReSharper disable once AccessToDisposedClosure
					observer.OnNext(EmptyJObject);
				
					// Sent after the empty result; failures here are only logged, so a request
					// that has already reported success does not also report an error.
					await NotifyConnectionOpened().ConfigureAwait(false);
				});
		}

		private async Task NotifyConnectionOpened()
		{
			try
			{
				OnEventMessage message = new OnEventMessage(_contextId, EventType.ConnectionOpened);
				await _transport.SendAsync(message);
			}
			catch (Exception ex)
			{
				Log.Error(x => x("Unexpected error occurred while pushing 'connectionOpened' event"), ex);
			}
		}

		private IObservable<JToken> DiscoverInternal(DiscoveryRequestDto dto)
		{
			// Each discover handler turns the connection's task into a one-value observable and
			// serializes the results as a JSON array of DTOs.
			IObservable<SynapseJsDiscoveryResult[]> resultsRequest = Connection.Discover(dto.Query.ToMetadataModel()).ToObservable();
			return resultsRequest.Select(x => _jsonSerializer.Serialize(x.Select(sm => sm.ToDto())));
		}

		private IObservable<JToken> DiscoverByApplicationInternal(DiscoverByApplicationRequestDto dto)
		{ 
			IObservable<SynapseJsDiscoveryResult[]> resultsRequest = Connection.Discover(dto.ApplicationReference.ToMetadataModel()).ToObservable();
			return resultsRequest.Select(x => _jsonSerializer.Serialize(x.Select(sm => sm.ToDto())));
		}
		
		private IObservable<JToken> DiscoverByActionInternal(DiscoverByActionRequestDto dto)
		{
			IObservable<SynapseJsDiscoveryResult[]> resultsRequest = Connection.Discover(dto.ActionReference.ToMetadataModel()).ToObservable();
			return resultsRequest.Select(x => _jsonSerializer.Serialize(x.Select(sm => sm.ToDto())));
		}
		
		private IObservable<JToken> DiscoverByInputInternal(DiscoverByInputRequestDto dto)
		{
			IObservable<SynapseJsDiscoveryResult[]> resultsRequest = Connection.Discover(dto.InputMessageReference.ToMetadataModel()).ToObservable();
			return resultsRequest.Select(x => _jsonSerializer.Serialize(x.Select(sm => sm.ToDto())));
		}

		private IObservable<JToken> DiscoverByInputAndOutputInternal(DiscoverByInputAndOutputRequestDto dto)
		{
			IObservable<SynapseJsDiscoveryResult[]> resultsRequest = Connection.Discover(dto.InputMessageReference.ToMetadataModel(), dto.OutputMessageReference.ToMetadataModel()).ToObservable();
			return resultsRequest.Select(x => _jsonSerializer.Serialize(x.Select(sm => sm.ToDto())));
		}

		private IObservable<JObject> InvokeInternal(InvocationRequestDto dto)
		{
			// A null or empty Broker becomes Guid.Empty, while a non-empty string that is not a
			// GUID makes Guid.Parse throw. A missing Instance becomes 0.
			Guid broker = string.IsNullOrEmpty(dto.Broker) ? Guid.Empty : Guid.Parse(dto.Broker);
			IApplicationInstanceReference reference = DtoConverter.ToMetadataModel(dto.ApplicationReference, dto.Instance ?? 0, broker);
			IActionReference actionReference = dto.ActionReference.ToMetadataModel();
			
			SynapseJsServiceMetadata service = _metadataService.GetService(reference, actionReference);

			// The connection's observable is returned unchanged, so its values become the
			// request's OnNext notifications.
			return Connection.Invoke(service, dto.Data);
		}

		#endregion

		/// <summary>
		/// Deserialization runs on the caller's thread, so malformed JSON is logged and rethrown to
		/// the caller. Everything after it is queued to the thread pool, and the caller returns
		/// without waiting.
		/// </summary>
		private void HandleRequest<TDto>(string functionName, string parametersJson,
			Func<TDto, IObservable<JToken>> invocationFactory)
			where TDto : RequestDto
		{
			if (Log.IsInfoEnabled)
				Log.InfoFormat("Handling {0}({1})", functionName, Utils.TruncateLongString(parametersJson, 100));
			try
			{
				TDto dto = _jsonSerializer.Deserialize<TDto>(parametersJson);

				Task.Factory.ScheduleOnThreadPool(
					() =>
					{
						if (Log.IsInfoEnabled)
							Log.InfoFormat("Request {0} started", dto.RequestId);

						// Wrapping the handler in Observable.Create delays its call until
						// subscription. Any exception it throws, such as Connection before
						// Configure, then reaches the observer's error path and is pushed to the
						// page.
						IObservable<JToken> observable = Observable.Create<JToken>(o => invocationFactory(dto).SubscribeSafe(o));
						var subscription = new SerialDisposable();
						// The entry is registered before subscribing, so a completion or error
						// raised during SubscribeSafe can already remove it. If it was disposed by
						// then, SerialDisposable disposes the subscription as soon as it is
						// assigned. A duplicate request id makes TryAdd fail and leaves the new
						// subscription untracked.
						_activeRequests.TryAdd(dto.RequestId, subscription);
						// Each callback starts a send without waiting for the transport to finish.
						IObserver<JToken> observer = new AnonymousObserver<JToken>(
							x => PushNext(dto.RequestId, x).IgnoreContinuation(Log, "Exception while OnNext"), 
							(Exception ex) => PushError(dto.RequestId, ex).IgnoreContinuation(Log, "Exception while OnError"), 
							() => PushCompleted(dto.RequestId).IgnoreContinuation(Log, "Exception while OnCompleted"));
						subscription.Disposable = observable.SubscribeSafe(observer);
					}
				).IgnoreContinuation();
			}
			catch (Exception ex)
			{
				if(Log.IsWarnEnabled)
					Log.WarnFormat("Exception while handling {0}({1})", ex, functionName, parametersJson);
				throw;
			}
		}

		private async Task PushNext(string requestId, JToken data)
		{
			if(Log.IsDebugEnabled)
				Log.DebugFormat("Request {0} response received:\n{1}", requestId, Utils.TruncateLongString(data.ToString(Newtonsoft.Json.Formatting.None), 100));
			
			var onNextNotificationDto = new OnNextNotificationDto
			{
				RequestId = requestId,
				Data = data
			};
			// The entry in _activeRequests is left in place, because more values may follow.
			string jsonMessage = _jsonSerializer.SerializeToString(onNextNotificationDto);
			var notificationMessage = new OnNextNotificationMessage(_contextId, jsonMessage);
			await _transport.SendAsync(notificationMessage);
		}

		private async Task PushError(string requestId, Exception error)
		{
			if(Log.IsWarnEnabled)
				Log.WarnFormat("Request {0} error", error, requestId);

			// The entry is removed before sending, so a later DisposeRequest for this id does
			// nothing.
			if (_activeRequests.TryRemove(requestId, out IDisposable subscription))
				subscription.Dispose();

			var errorNotificationDto = new OnErrorNotificationDto
			{
				RequestId = requestId,
				Message = error.Message,
				Stack = error.CreateLogMessage()
			};
			string jsonMessage = _jsonSerializer.SerializeToString(errorNotificationDto);
			var notificationMessage = new OnErrorNotificationMessage(_contextId, jsonMessage);
			await _transport.SendAsync(notificationMessage);
		}

		private async Task PushCompleted(string requestId)
		{
			if(Log.IsInfoEnabled)
				Log.InfoFormat("Request {0} completed", requestId);

			// As with errors, completion ends tracking before the notification is sent.
			if (_activeRequests.TryRemove(requestId, out IDisposable subscription))
				subscription.Dispose();

			var completeNotificationDto = new OnCompleteNotificationDto
			{
				RequestId = requestId
			};
			string jsonMessage = _jsonSerializer.SerializeToString(completeNotificationDto);
			var notificationMessage = new OnCompleteNotificationMessage(_contextId, jsonMessage);
			await _transport.SendAsync(notificationMessage);
		}
	}
}
