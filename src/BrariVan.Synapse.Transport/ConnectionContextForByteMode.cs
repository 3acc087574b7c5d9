/*
 * Runs a connection over separate input and output pipes in byte mode. Because the pipe keeps no
 * message boundaries, every message is framed with a 4-byte length prefix in the machine's byte
 * order. Writes are framed on the write queue's thread, and completions go through the callback
 * queue. Incoming bytes are appended to _messageData, and a parse loop pulls out complete frames.
 * A length already read is kept across reads until its payload arrives, and leftover bytes are
 * then compacted to the start. The first complete frame received is consumed without being
 * delivered.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Common.Logging;

namespace BrariVan.Synapse.Transport
{
	internal class ConnectionContextForByteMode : BaseCommunicationObject, IConnection
	{
		private static readonly ILog Log = LogManager.GetLogger<ConnectionContextForByteMode>();
		private const           int  MessageLengthSize = 4;

		private readonly ProducerConsumer<Tuple<byte[], IObserver<byte[]>>> _writePath;

		private readonly ProducerConsumer<Action> _callbackPath;
		private readonly byte[]                   _readBuffer;
		private readonly SafePipeStream           _inputPipe;
		private readonly SafePipeStream           _outputPipe;
		private readonly MemoryStream             _messageData;
		private          IObserver<byte[]>        _readObserver;
		private          bool                     _disposed;
		private          long                     _writeTraffic;
		/// <summary>
		/// True between reading a frame's length and reading its payload, so a payload split across
		/// reads is not taken as a new length.
		/// </summary>
		private          bool                     _readingMessage;
		private          int                      _currentMessageLength;
		private          bool                     _firstMessageSkipped;

		public ConnectionContextForByteMode(PipeStream inputStream, PipeStream outputStream) : base(null, Log)
		{
			_inputPipe    = new SafePipeStream(inputStream);
			_outputPipe   = new SafePipeStream(outputStream);
			_messageData  = new MemoryStream();
			_readBuffer   = new byte[128 * 1024];

			_writePath  = new ProducerConsumer<Tuple<byte[], IObserver<byte[]>>>(WriteRequestHandler);
			_callbackPath = new ProducerConsumer<Action>(action => action());
		}

		/// <summary>
		/// Reports connected only while both pipes are.
		/// </summary>
		public bool IsConnected => !_disposed && _inputPipe.IsConnected && _outputPipe.IsConnected;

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

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != GetType())
				return false;
			return Equals((ConnectionContextForByteMode) obj);
		}

		protected bool Equals(ConnectionContextForByteMode other)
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
				Log.Debug(x => x(msg));

				if (_readObserver != null)
				{
					_readObserver.OnCompleted();
					_readObserver = null;
				}

				_writePath.Dispose();
				_callbackPath.Dispose();
				_inputPipe.Dispose();
				_outputPipe.Dispose();
				_messageData.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InternalQueueWriteMessage(byte[] message, IObserver<byte[]> observer)
		{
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
					Log.Error(exception.Message, exception);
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
				var buffer = Encoding.ASCII.GetBytes("Synapse");
				// The handshake is framed like any message: the 4-byte length 7, then the seven
				// ASCII bytes.
				_outputPipe.Write(BitConverter.GetBytes(buffer.Length));
				_outputPipe.Write(buffer);
				_inputPipe.BeginRead(_readBuffer, OnEndRead);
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
				if (request.Item1.Length != 0)
				{
					// Example: a 10-byte message goes out as the 4-byte length 10 followed by the
					// 10 bytes, 14 bytes in all. An empty message writes nothing, not even a
					// prefix.
					_outputPipe.Write(BitConverter.GetBytes(request.Item1.Length));
					_outputPipe.Write(request.Item1);
				}
				if (request.Item2 != null)
				{
					_callbackPath.AddItem(request.Item2.OnCompleted);
				}
				_writeTraffic += request.Item1.Length;
				Log.TraceFormat("{0} write traffic: {1} bytes", ToString(), _writeTraffic);
			}
			catch (Exception exception)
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
			if (_disposed || (State != CommunicationState.Opened && State != CommunicationState.Opening))
			{
				Log.Debug(x => x("Read result ignored for {0}", ToString()));
				return;
			}
			try
			{
				Log.TraceFormat("EndRead: {0} bytes has been read", bytesRead);
				// New bytes go at the end, then the position is restored so parsing resumes at the
				// start of the last unfinished frame.
				var originalPosition = _messageData.Position;
				_messageData.Seek(0, SeekOrigin.End);
				_messageData.Write(_readBuffer, 0, bytesRead);
				_messageData.Position = originalPosition;
				ProcessMessagesFromMessageData();

				if (!_disposed)
					_inputPipe.BeginRead(_readBuffer, OnEndRead);
			}
			catch (Exception exception)
			{
				NotifyOnReadWriteError(exception);
				Fault();
			}
		}

		private bool TryReadMessageLength()
		{
			if (_readingMessage)
				return true;
			// Fewer than 4 unread bytes means the length is incomplete, so the loop stops and
			// waits for more data.
			if (_messageData.Length - _messageData.Position < MessageLengthSize)
				return false;

			var lengthBytes = ReadBytes(MessageLengthSize);
			_currentMessageLength = BitConverter.ToInt32(lengthBytes, 0);
			_readingMessage = true;
			Log.TraceFormat("Message length has been read. Message contains {0} bytes", _currentMessageLength);
			return true;
		}

		private bool TryReadMessage()
		{
			// Example: with length 10 already read and only 3 payload bytes unread, this returns
			// false and _readingMessage stays true. The next call then goes straight to this
			// payload check.
			if (_messageData.Length - _messageData.Position < _currentMessageLength)
				return false;

			var message = ReadBytes(_currentMessageLength);
			_readingMessage = false;
			Log.TraceFormat("Message has been read with {0} length. Position {1}", _currentMessageLength, _messageData.Position);
			// The first frame is dropped here, so the read observer never sees it.
			if (_firstMessageSkipped)
			{
				_callbackPath.AddItem(() => NotifyOnNextRead(message));
			}
			else
			{
				_firstMessageSkipped = true;
			}
			return true;
		}

		private void ProcessMessagesFromMessageData()
		{
			Log.TraceFormat("Starting processing of messages from MessageData");
			var cleanupInProgress = false;
			while (true)
			{
				if (!TryReadMessageLength()) break;
				if (!TryReadMessage()) break;
				// Set only after a whole frame was taken, so leftover bytes are moved only when
				// something was consumed. Otherwise the stream and its position stay as they are.
				cleanupInProgress = true;
			}
			if (cleanupInProgress)
			{
				Log.TraceFormat("Starting message data cleanup");
				//remaining bytes should be rearranged to the very beginning of the stream
				var remainingCount = (int) (_messageData.Length - _messageData.Position);
				var remainingBytes = ReadBytes(remainingCount);
				_messageData.Position = 0;
				_messageData.SetLength(0);
				_messageData.Write(remainingBytes, 0, remainingCount);
				_messageData.Position = 0;
				Log.TraceFormat("Cleanup has been completed");
			}
		}

		private byte[] ReadBytes(int bytesCount)
		{
			var data = new byte[bytesCount];
			// Callers check the unread count first; if this throws anyway, OnEndRead's catch
			// reports the error and faults the connection.
			if(_messageData.Read(data, 0, bytesCount) != bytesCount)
				throw new ApplicationException($"Unable to read {bytesCount} bytes from memory stream");
			return data;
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
					Log.ErrorFormat("{0} exception: {1}", ToString(), exception.Message);
				}
			}
			finally
			{
				_readObserver = null;
			}
		}
	}
}
