/*
 * Turns outgoing Synapse response messages into a server-sent event stream exposed as a read-only
 * Stream. SendAsync formats each message as an "event:" line naming its kind plus a "data:" line
 * of JSON, queues the bytes, and returns a task that completes only once a reader has consumed
 * every byte of that message. Read blocks until a message is queued, then hands it out across as
 * many calls as the buffer sizes require. Disposing completes the queue, cancels the task of every
 * message not fully read, and invokes the close callback given at construction.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.WebBrowser.Transport.Message;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Transport.EventSource
{
    internal sealed class SynapseOutHandler : Stream, global::BrariVan.Synapse.WebBrowser.Transport.IOutboxTransport
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseOutHandler));
        /// <summary>
        /// Producer-consumer queue between SendAsync and Read. Each entry pairs a message's bytes
        /// with the completion source to signal once those bytes are fully read.
        /// </summary>
        private readonly BlockingCollection<Tuple<byte[], TaskCompletionSource<object>>> _messages = new BlockingCollection<Tuple<byte[], TaskCompletionSource<object>>>();
        private readonly Action _connectionClose;
        /// <summary>
        /// The message being read, the next unread index in it, and its completion source. _current
        /// is null between messages.
        /// </summary>
        private byte[] _current;
        private int _currentOffset;
        private TaskCompletionSource<object> _currentCompletionSource;
        private bool _disposed;

        /// <summary>
        /// connectionClose runs at the end of the first Dispose call only.
        /// </summary>
        public SynapseOutHandler(Action connectionClose)
        {
            _connectionClose = connectionClose;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// After disposal the message is dropped and an already completed task is returned, so the
        /// caller does not wait on a stream that will not be read.
        /// </summary>
        public Task SendAsync(BrariVan.Synapse.WebBrowser.Transport.Message.IResponseMessage message)
        {
            if (_disposed)
            {
                return Task.FromResult(0);
            }

            var completionSource = new TaskCompletionSource<object>();
            var namedEventBytes = GetNamedEventBytes(message);
            var messageBytes = Encoding.UTF8.GetBytes(namedEventBytes);
            Log.DebugFormat("Queueing event-source message '{0}'", namedEventBytes);
            _messages.Add(Tuple.Create(messageBytes, completionSource));
            return completionSource.Task;
        }

        /// <summary>
        /// Returns 0, the end-of-stream signal, when disposed or when the queue has been completed
        /// and emptied.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_disposed)
            {
                return 0;
            }

            EnsureCurrentMessage();
            if (_current == null)
            {
                return 0;
            }

            // A 10-byte message read with count 4 returns 4, 4 and then 2 bytes. Only the third
            // call completes the message's task and clears _current, so the next call takes a new
            // message.
            var availableBytes = _current.Length - _currentOffset;
            var bytesToCopy = availableBytes > count ? count : availableBytes;
            Buffer.BlockCopy(_current, _currentOffset, buffer, offset, bytesToCopy);
            _currentOffset += bytesToCopy;
            if (_currentOffset == _current.Length)
            {
                _current = null;
                _currentOffset = 0;
                if (_currentCompletionSource != null)
                {
                    _currentCompletionSource.SetResult(null);
                    _currentCompletionSource = null;
                }
            }

            return bytesToCopy;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Completing the queue first makes a Read blocked in Take wake with
            // InvalidOperationException and return 0 instead of waiting on.
            _messages.CompleteAdding();
            // A partly read message is cancelled, not completed.
            if (_currentCompletionSource != null)
            {
                _currentCompletionSource.SetCanceled();
                _currentCompletionSource = null;
            }

            Tuple<byte[], TaskCompletionSource<object>> pending;
            while (_messages.TryTake(out pending))
            {
                pending.Item2.TrySetCanceled();
            }

            _connectionClose();
            base.Dispose(disposing);
        }

        private void EnsureCurrentMessage()
        {
            if (_current != null)
            {
                return;
            }

            Tuple<byte[], TaskCompletionSource<object>> result;
            try
            {
                // Take blocks the reading thread until SendAsync adds a message. It throws
                // InvalidOperationException once adding is completed and the queue is empty, which
                // leaves _current null.
                result = _messages.Take();
            }
            catch (InvalidOperationException)
            {
                return;
            }

            _current = result.Item1;
            _currentOffset = 0;
            _currentCompletionSource = result.Item2;
        }

        private static string GetNamedEventBytes(BrariVan.Synapse.WebBrowser.Transport.Message.IResponseMessage message)
        {
            var eventBytes = GetEventBytes(message);
            var visitor = new EventNameGetter();
            message.Accept(visitor);
            // An OnNextNotificationMessage, for example, becomes "event: onNext", a newline,
            // "data: " with the JSON, and two newlines. The blank line ends the event.
            return "event: " + visitor.Result + "\n" + eventBytes;
        }

        private static string GetEventBytes(BrariVan.Synapse.WebBrowser.Transport.Message.IResponseMessage message)
        {
            var json = JsonConvert.SerializeObject(message);
            return "data: " + json + "\n\n";
        }

        /// <summary>
        /// Visitor that maps each response message type to its event name. Result is set by
        /// whichever Visit overload the message's Accept calls.
        /// </summary>
        private sealed class EventNameGetter : BrariVan.Synapse.WebBrowser.Transport.Message.IResponseMessageVisitor
        {
            public string Result { get; private set; }

            public void Visit(GenerateProxiesMessage message)
            {
                Result = "generateProxies";
            }

            public void Visit(OnEventMessage message)
            {
                Result = "onEvent";
            }

            public void Visit(OnNextNotificationMessage message)
            {
                Result = "onNext";
            }

            public void Visit(OnErrorNotificationMessage message)
            {
                Result = "onError";
            }

            public void Visit(OnCompleteNotificationMessage message)
            {
                Result = "onComplete";
            }

            public void Visit(InvokeActionMessage message)
            {
                Result = "invokeAction";
            }
        }
    }
}
