/*
 * Runs one message-mode pipe connection on top of the lifecycle base class, using two
 * single-thread queues. The write queue's thread writes outgoing messages to the pipe in the order
 * they were queued. Read results and write acknowledgements go to the callback queue, so observers
 * are called on one thread in arrival order. Start stores the read observer and opens the
 * connection, which sends a handshake and starts a chain of reads in which each one schedules the
 * next. Close disposes the queues and the pipe and completes the read observer.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Common.Logging;

namespace BrariVan.Synapse.Transport
{
	internal class ConnectionContext : BaseCommunicationObject, IConnection
	{
		private static readonly ILog Logger = LogManager.GetLogger<ConnectionContext>();

		private readonly ProducerConsumer<Tuple<byte[], IObserver<byte[]>>> _writePath;

		private readonly ProducerConsumer<Action>  _callbackPath;
		private readonly byte[]                    _readBuffer;
		private readonly SafePipeStream            _pipe;
		private readonly MemoryStream              _messageData;
		private          IObserver<byte[]>         _readObserver;
		private          bool                      _disposed;
		private          long                      _readTraffic;
		private          long                      _writeTraffic;

		public ConnectionContext(PipeStream stream) : base(null, Logger)
		{
			_pipe        = new SafePipeStream(stream);
			_messageData = new MemoryStream();
			// Each read takes at most 128 KiB, so a longer pipe message arrives over several reads
			// and is joined in _messageData.
			_readBuffer  = new byte[128 * 1024];

			_writePath = new ProducerConsumer<Tuple<byte[], IObserver<byte[]>>>(WriteRequestHandler);
			_callbackPath = new ProducerConsumer<Action>(action => action());
		}

		public bool IsConnected => !_disposed && _pipe.IsConnected;

		public bool IsHeartbeatRequired => true;

		public int QueuedMessagesCount => _writePath.ItemsCount;

		public void QueueWriteMessage(byte[] message, IObserver<byte[]> observer)
		{
			InternalQueueWriteMessage(message, observer);
		}

		public void QueueWriteMessage(byte[] message)
		{
			InternalQueueWriteMessage(message, null);
		}

		public void Start(IObserver<byte[]> observer)
		{
			if (_disposed)
				throw new ObjectDisposedException("Cannot Start a disposed connection");

			_readObserver = observer;
			Open();
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		/// <summary>
		/// Equality and hashing use only the Id, which differs for every instance.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((ConnectionContext)obj);
		}

		protected bool Equals(ConnectionContext other)
		{
			return Id == other.Id;
		}

		protected void NotifyOnNextRead(byte[] message)
		{
			_readObserver?.OnNext(message);
		}

		protected override void OnOpen()
		{
			InternalStart();
		}

		protected override void OnClose()
		{
			Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			_disposed = true;
			if (disposing)
			{
				var msg = $@"Disposing {this}";
				Logger.Debug(x => x(msg));

				if(_readObserver != null)
				{
					_readObserver.OnCompleted();
					_readObserver = null;
				}

				_writePath.Dispose();
				_callbackPath.Dispose();
				_pipe.Dispose();
				_messageData.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InternalQueueWriteMessage(byte[] message, IObserver<byte[]> observer)
		{
			// Writes are refused unless the state is Opened. A caller with an observer gets
			// OnError; a caller without one gets the exception thrown.
			if (State != CommunicationState.Opened)
			{
				var exception = new InvalidOperationException("Cannot use a closed communication channel.");
				if (observer != null)
				{
					observer.OnError(exception);
					return;
				}
				else
				{
					Logger.Error(exception.Message, exception);
					throw exception;
				}
			}

			_writePath.AddItem(new Tuple<byte[], IObserver<byte[]>>(message, observer));
		}

		private void InternalStart()
		{
			try
			{
				//Upon start we have to initiate the connection we have to contact with the server first.
				var message = Encoding.ASCII.GetBytes("Synapse");
				_pipe.Write(message);
				// The first read's data is discarded, because its callback only starts the next
				// read, which goes to OnEndRead; that callback runs only if the read returned
				// bytes.
				_pipe.BeginRead(_readBuffer, (n, c) => _pipe.BeginRead(_readBuffer, OnEndRead));
			}
			catch (Exception exception)
			{
				NotifyOnReadWriteError(exception);
				Fault();
			}
		}

		private void WriteRequestHandler(Tuple<byte[], IObserver<byte[]>> request)
		{
			try
			{
				// An empty message writes nothing to the pipe, yet its observer is still
				// completed.
				if (request.Item1.Length != 0)
				{
					_pipe.Write(request.Item1);
				}
				if (request.Item2 != null)
				{
					// Completion goes through the callback queue rather than being called inline,
					// so acknowledgements stay ordered with read notifications.
					_callbackPath.AddItem(request.Item2.OnCompleted);
				}
				_writeTraffic += request.Item1.Length;
				Logger.TraceFormat("{0} write traffic: {1} bytes", ToString(), _writeTraffic);
			}
			catch(Exception exception)
			{
				if (request.Item2 != null)
				{
					request.Item2.OnError(exception);
				}
				else
				{
					NotifyOnReadWriteError(exception);
					Fault();
				}
			}
		}

		private void OnEndRead(int bytesRead, bool isMessageComplete)
		{
			// Reads are still accepted while Opening, because Open moves to Opened only after
			// OnOpen returns and a read may complete in between.
			if (_disposed || (State != CommunicationState.Opened && State != CommunicationState.Opening))
			{
				Logger.Debug(x=>x("Read result ignored for {0}", ToString()));
				return;
			}
			
			try
			{
				_messageData.Write(_readBuffer, 0, bytesRead);
				// Example: a 200 KiB message arrives as 131072 bytes with isMessageComplete false,
				// then 73728 bytes with it true, and one 204800-byte array is delivered.
				if (isMessageComplete)
				{
					if (_messageData.Length > 0)
					{
						var message = _messageData.ToArray();
						_messageData.Position = 0;
						_messageData.SetLength(0);
						_readTraffic += message.Length;
						Logger.TraceFormat("{0} read traffic: {1} bytes", ToString(), _readTraffic);
						_callbackPath.AddItem(() => NotifyOnNextRead(message));
					}
				}

				if (!_disposed)
					_pipe.BeginRead(_readBuffer, OnEndRead);
			}
			catch (Exception exception)
			{
				NotifyOnReadWriteError(exception);
				Fault();
			}
		}

		private void NotifyOnReadWriteError(Exception exception)
		{
			try
			{
				if (_readObserver != null)
				{
					_readObserver.OnError(exception);
				}
				else
				{
					Logger.ErrorFormat("{0} exception: {1}", ToString(), exception.Message);
				}
			}
			finally
			{
				// Cleared even if OnError throws, so the observer hears of a failure at most once
				// and Dispose will not complete it afterwards.
				_readObserver = null;
			}
		}
	}
}
