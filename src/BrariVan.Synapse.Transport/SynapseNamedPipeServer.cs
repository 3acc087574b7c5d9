/*
 * Accepts clients on a named pipe endpoint and passes each one, as an IConnection, to the handler
 * set through SetClientConnectionHandler. OnOpen starts a pool of message-mode pipe instances and
 * one byte-mode pair, and each stays in _listeners until a client connects. The accept callbacks
 * remove the connected pipe, queue a connection context in _inbox, whose handler is
 * HandleNewConnection, and then start a replacement. Every step checks IsActive first, so nothing
 * new starts after disposal.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO.Pipes;
using Common.Logging;

namespace BrariVan.Synapse.Transport
{
	/// <summary>
	/// Named pipe transport server
	/// </summary>
	public class SynapseNamedPipeServer : BaseCommunicationObject, IServerHost
	{
		private static readonly ILog Logger = LogManager.GetLogger<SynapseNamedPipeServer>();

		private readonly IServerOptions _options;
		private readonly PipeSecurity _pipeSecurity;
		private readonly ProducerConsumer<IConnection> _inbox;
		private readonly ConcurrentDictionary<NamedPipeServerStream, bool> _listeners;

		private Action<IConnection> _clientConnectionHandler;
		/// <summary>
		/// Set before OnClose runs in Dispose, so IsActive turns false and any accept callback that
		/// runs afterwards returns early instead of starting a replacement.
		/// </summary>
		private bool _disposed;

		public SynapseNamedPipeServer(IServerOptions serverOptions, IObserver<CommunicationState> observer)
			: base(observer, Logger)
		{
			_options = serverOptions;
			_listeners = new ConcurrentDictionary<NamedPipeServerStream, bool>();
			_inbox = new ProducerConsumer<IConnection>(HandleNewConnection);
			EndPoint = serverOptions.EndPoint;

			Logger.Debug(x => x("Transport server created with endpoint={0}, listening pool={1}.",
				serverOptions.EndPoint, serverOptions.ListeningPoolSize));

			// The current user gets full control and any authenticated user may read and write. If
			// the current identity has no user SID, only the authenticated-users rule is added.
			_pipeSecurity = new PipeSecurity();
			var currentIdentity = WindowsIdentity.GetCurrent();
			if (currentIdentity != null && currentIdentity.User != null)
			{
				_pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User,
					PipeAccessRights.FullControl, AccessControlType.Allow));
			}
			_pipeSecurity.AddAccessRule(new PipeAccessRule(
				new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
				PipeAccessRights.ReadWrite, AccessControlType.Allow));
		}

		

		public string EndPoint { get; private set; }
		public void SetClientConnectionHandler(Action<IConnection> clientConnectionHandler)
		{
			_clientConnectionHandler = clientConnectionHandler;
		}

		protected override void OnOpen()
		{
			// Each pool slot opens one message-mode pipe, so a pool of 2 has 2 pipes waiting. Every
			// byte-mode pair has the same two names, so only one pair waits at a time and both halves
			// come from one client; the next pair opens when it completes.
			for (int i = 0; i < _options.ListeningPoolSize; i++)
			{
				StartNewListener();
			}

			StartNewByteListener();
		}

		protected override void OnClose()
		{
			_inbox.Dispose();

			// Disposes every pipe still waiting for a client. Pipes that already connected were
			// removed on accept and are not touched here.
			Array.ForEach(_listeners.Keys.ToArray(), s => s.Dispose());
			_listeners.Clear();

			Logger.Debug(x => x("Transport server is closed."));
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			if (disposing)
			{
				OnClose();
			}
			base.Dispose(disposing);
		}

		private void StartNewListener()
		{
			try
			{
				if (!IsActive())
				{
					return;
				}

				var serverStream = CreateServerPipe();
				if (!_listeners.TryAdd(serverStream, false))
				{
					throw new InvalidOperationException("Failed to add a server stream to dictionary");
				}
				serverStream.BeginWaitForConnection(OnAcceptConnection, serverStream);

				Logger.Debug(x => x("Started a new listener"));
			}
			catch (Exception ex)
			{
				// Failures are logged and passed to NotifyOnException rather than thrown, because
				// this method also runs from the finally block of an accept callback.
				Logger.Error(x => x("StartListening error: " + ex.Message), ex);
				NotifyOnException(ex);
			}
		}

		private NamedPipeServerStream CreateServerPipe()
		{
			// MaxAllowedServerInstances lets each pool slot create its own instance under the same
			// name. Message transmission and read modes keep each client write as one message, and
			// both buffers are IoBufferSize (128 KiB).
			return new NamedPipeServerStream(_options.EndPoint, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
					PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous,
					NamedPipeCaps.IoBufferSize, NamedPipeCaps.IoBufferSize, _pipeSecurity)
			{
				ReadMode = PipeTransmissionMode.Message
			};
		}

        private void StartNewByteListener()
        {
	        try
	        {
		        if (!IsActive())
		        {
					return;
		        }

		        var serverStream = CreateByteServerPipe();
				_listeners[serverStream.ServerInput] = false;
				_listeners[serverStream.ServerOutput] = false;
				// Both callbacks receive the shared PipesPair, so whichever half connects second
				// can find its partner.
				serverStream.ServerInput.BeginWaitForConnection(OnAcceptByteConnection, Tuple.Create(serverStream, serverStream.ServerInput));
				serverStream.ServerOutput.BeginWaitForConnection(OnAcceptByteConnection, Tuple.Create(serverStream, serverStream.ServerOutput));

				Logger.Debug(x => x("Started a new listener"));
	        }
	        catch (Exception ex)
	        {
		        Logger.Error(x => x("StartListening error: " + ex.Message), ex);
		        NotifyOnException(ex);
	        }
        }

        private PipesPair CreateByteServerPipe()
        {
	        // For an endpoint named pipeA, the two instances are pipeA_v2_broker_in and
	        // pipeA_v2_broker_out. They use byte mode with the same buffers and security as the
	        // message pipes.
	        var serverInput =
		        new NamedPipeServerStream(_options.EndPoint + "_v2_broker_in", PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
		            PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous,
		            NamedPipeCaps.IoBufferSize, NamedPipeCaps.IoBufferSize, _pipeSecurity);
	        serverInput.ReadMode = PipeTransmissionMode.Byte;

	        var serverOutput = new NamedPipeServerStream(_options.EndPoint + "_v2_broker_out", PipeDirection.InOut,
		        NamedPipeServerStream.MaxAllowedServerInstances,
		        PipeTransmissionMode.Byte, PipeOptions.WriteThrough | PipeOptions.Asynchronous,
		        NamedPipeCaps.IoBufferSize, NamedPipeCaps.IoBufferSize, _pipeSecurity)
	        {
		        ReadMode = PipeTransmissionMode.Byte
	        };

	        return new PipesPair(serverInput, serverOutput);
        }

		private void OnAcceptConnection(IAsyncResult result)
		{
			if (!IsActive())
			{
				return;
			}

			try
			{
				var serverStream = (NamedPipeServerStream) result.AsyncState;
				serverStream.EndWaitForConnection(result);

				bool value;
				// Once the stream leaves _listeners, OnClose no longer disposes it.
				if (!_listeners.TryRemove(serverStream, out value))
				{
					throw new InvalidOperationException("Failed to remove a stream from dictionary");
				}                

				_inbox.AddItem(new ConnectionContext(serverStream));
			}
			catch (Exception ex)
			{
				Logger.Error(x => x("OnAcceptConnection error: " + ex.Message), ex);
				NotifyOnException(ex);
			}
			finally
			{
				// Runs on both success and failure, so each finished wait is replaced by one new
				// instance and the pool keeps its size while the server is active.
				StartNewListener();
			}
		}

		/// <summary>
		/// Tracks how many of the two halves have connected. The counter starts at 2, and
		/// TryMarkAsReady is true only for the call that brings it to 0.
		/// </summary>
		private class PipesPair
		{
			private readonly NamedPipeServerStream _serverInput;
			private readonly NamedPipeServerStream _serverOutput;
			private int _counter = 2;

			public PipesPair(NamedPipeServerStream serverInput, NamedPipeServerStream serverOutput)
			{
				_serverInput = serverInput;
				_serverOutput = serverOutput;
			}

			public NamedPipeServerStream ServerInput => _serverInput;

			public NamedPipeServerStream ServerOutput => _serverOutput;

			/// <summary>
			/// Interlocked keeps the count correct if both callbacks run at once. For example,
			/// input connects and 2 becomes 1 (false); then output connects and 1 becomes 0 (true).
			/// The same holds in either order.
			/// </summary>
			public bool TryMarkAsReady() => System.Threading.Interlocked.Decrement(ref _counter) == 0;
		}

		private void OnAcceptByteConnection(IAsyncResult result)
		{
			if (!IsActive())
			{
				return;
			}
            
			var tup = (Tuple<PipesPair, NamedPipeServerStream>)result.AsyncState;
			tup.Item2.EndWaitForConnection(result);

			var pair = tup.Item1;
			// The first half to connect stops here; only the second goes on to queue the
			// connection and open the next pair.
			if (!pair.TryMarkAsReady())
				return;

			try
			{
				bool value;
				// The single bar evaluates both removals even when the first fails, so neither
				// half is left in _listeners.
				if (!_listeners.TryRemove(pair.ServerInput, out value) | !_listeners.TryRemove(pair.ServerOutput, out value))
				{
					throw new InvalidOperationException("Failed to remove a stream from dictionary");
				}

				_inbox.AddItem(new ConnectionContextForByteMode(pair.ServerInput, pair.ServerOutput));
			}
			catch (Exception ex)
			{
				Logger.Error(x => x("OnAcceptConnection error: " + ex.Message), ex);
				NotifyOnException(ex);
			}
			finally
			{
				StartNewByteListener();
			}
		}                         

		private void HandleNewConnection(IConnection connection)
		{
			if (!IsActive())
			{
				return;
			}

			Logger.Debug(x => x("Transport server has accepted a new client: {0}.", connection));

			// IsActive also admits Opening, but a connection that arrives then is only logged and
			// not handed on. The same happens when no handler has been set.
			if (State == CommunicationState.Opened && _clientConnectionHandler != null)
			{
				_clientConnectionHandler(connection);
			}
		}

		private bool IsActive()
		{
			return !_disposed && (State == CommunicationState.Opened || State == CommunicationState.Opening);
		}       
	}	
}
