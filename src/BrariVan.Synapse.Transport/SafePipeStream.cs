/*
 * Wraps a PipeStream so writes, reads and closing all lock on the pipe, and each becomes a no-op
 * once disposed. At most one asynchronous read is outstanding. When it ends, the byte count and,
 * in message mode, the message-complete flag are recorded and passed to the caller's callback.
 */
using System;
using System.IO.Pipes;
using Common.Logging;
using BrariVan.Synapse.Exceptions;

namespace BrariVan.Synapse.Transport
{
	internal sealed class SafePipeStream : IDisposable
	{
		private static readonly ILog Logger = LogManager.GetLogger<SafePipeStream>();

		private readonly PipeStream _pipe;
		private          bool       _disposed;
		private          IAsyncResult _asyncReading;
		private AsyncReadEndCallback  _readCallback;
		private int  _bytesRead;
		private bool _isMessageComplete;

		public SafePipeStream(PipeStream pipe)
		{
			_pipe = pipe;
		}

		public bool IsConnected
		{
			get
			{
				if (_disposed)
					return false;
				lock (_pipe)
				{
					return _pipe.IsConnected;
				}
			}
		}

		public void Write(byte[] message)
		{
			if (_disposed)
			{
				Logger.Warn(x => x("Cannot Write on disposed SafePipeStream instance"));
				return;
			}

			lock (_pipe)
			{
				if (_pipe.IsConnected)
					_pipe.Write(message, 0, message.Length);
				else
					throw new InvalidOperationException("Cannot write to pipe because it is disconnected");
			}
		}

		public void BeginRead(byte[] buffer, AsyncReadEndCallback callback)
		{
			if (_disposed)
			{
				Logger.Warn(x=>x("Cannot BeginRead on disposed SafePipeStream instance"));
				return;
			}
			// A second BeginRead while one is pending is ignored. _asyncReading is cleared before
			// the callback runs, so the callback itself can start the next read.
			if (_asyncReading != null)
			{
				Logger.Warn(x=>x("SafePipeStream is already reading"));
				return;
			}
			
			lock (_pipe)
			{
				if (_pipe.IsConnected)
					UnsafeBeginRead(buffer, callback);
			}
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			
			_disposed = true;
			_readCallback = null;

			lock (_pipe)
			{
				// The pipe is closed and any pending read ended while the lock is held, so no read
				// or write runs against it mid-close.
				SafeCall.Invoke(UnsafeClosePipe, DisposePipe, ex => Logger.WarnFormat("Exception happened during pipe closing", ex));
			}
		}

		private void OnReadEnd(IAsyncResult state)
		{
			if (_disposed)
				return;

			lock (_pipe)
			{
				UnsafeEndRead(state);
			}
			// A zero-byte read does not call the callback, so the read chain stops there.
			if (_bytesRead > 0)
				_readCallback?.Invoke(_bytesRead, _isMessageComplete);
		}

		private void UnsafeEndRead(IAsyncResult state)
		{
			if (_asyncReading != null)
			{
				_asyncReading = null;
				_bytesRead = _pipe.EndRead(state);
				// In byte mode the flag is not updated and keeps its previous value.
				if (_pipe.ReadMode == PipeTransmissionMode.Message)
				{
					_isMessageComplete = _pipe.IsMessageComplete;
				}
			}
		}

		private void UnsafeBeginRead(byte[] buffer, AsyncReadEndCallback callback)
		{
			_readCallback = callback;
			_asyncReading = _pipe.BeginRead(buffer, 0, buffer.Length, OnReadEnd, null);
		}

		private void UnsafeClosePipe()
		{
			_pipe.Close();
			if (_asyncReading != null)
			{
				_pipe.EndRead(_asyncReading);
				_asyncReading = null;
			}
		}

		private void DisposePipe()
		{
			_pipe.Dispose();
		}
	}
}
