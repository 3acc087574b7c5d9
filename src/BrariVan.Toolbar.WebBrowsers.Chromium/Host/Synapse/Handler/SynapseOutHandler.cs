/*
 * Streams response messages to the page as server-sent events over one long-lived request.
 * SendAsync queues a message with a TaskCompletionSource and wakes CEF through the stored
 * callback. ReadResponse drains the queue, formats each message as an event block and writes it,
 * keeping a partly written event in _pending across reads. A sender's task completes once its
 * whole event is written, and Dispose cancels whatever is still waiting. _messages also serves as
 * the lock for the queue and the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.Message;

using Newtonsoft.Json;

using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler
{
    internal sealed class SynapseOutHandler : CefResourceHandler, IOutboxTransport
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseOutHandler>();

        private readonly List<Tuple<IResponseMessage, TaskCompletionSource<object>>> _messages;
        private readonly Action                                                      _connectionClose;
        /// <summary>
        /// The callback from the latest ReadResponse; SendAsync uses it to ask CEF for another
        /// read.
        /// </summary>
        private          CefCallback                                                _callback;
        /// <summary>
        /// Holds the UTF-8 bytes of the event being written; _pendingOffset marks how far writing
        /// has got and _pendingTcs is its sender's task. It is null when no event is partly
        /// written.
        /// </summary>
        private          byte[]                                                     _pending;
        private          int                                                        _pendingOffset;
        private          TaskCompletionSource<object>                               _pendingTcs;

        public SynapseOutHandler(Action connectionClose)
        {
            _messages = new List<Tuple<IResponseMessage, TaskCompletionSource<object>>>();
            _connectionClose = connectionClose;
        }

        public Task SendAsync(IResponseMessage message)
        {
            var tcs = new TaskCompletionSource<object>();
            var item = new Tuple<IResponseMessage, TaskCompletionSource<object>>(message, tcs);

            lock (_messages)
            {
                _messages.Add(item);
                // _callback is first set in ReadResponse; until then it is null and the message
                // waits in the queue for the stream's first read.
                _callback?.Continue();
            }

            // The task finishes when ReadResponse has written the whole event, or is cancelled if
            // the handler is disposed first.
            return tcs.Task;
        }

        protected override void Cancel() { }

        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = -2L;
            return false;
        }

        protected override bool Read(System.IO.Stream dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            callback.Dispose();
            bytesRead = -1;
            return false;
        }

        protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            callback.Dispose();
            handleRequest = false;
            return false;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = 200;
            response.StatusText = "OK";
            response.MimeType = "text/event-stream";

            var nameValueCollection = response.GetHeaderMap();
            nameValueCollection.Set("Access-Control-Allow-Origin" , "*");
            nameValueCollection.Set("Cache-Control"               , "no-cache");
            nameValueCollection.Set("Connection"                  , "keep-alive");
            nameValueCollection.Set("charset"                     , "UTF-8");
            response.SetHeaderMap(nameValueCollection);

            // An unknown length keeps the event stream open for as long as ReadResponse returns
            // true.
            responseLength = -1L;

            redirectUrl = null;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            Log.Debug("Processing request");

            // The posted body is only logged and has no effect on the stream.
            Process(request);

            callback.Continue();
            return true;
        }

        protected override bool ReadResponse(System.IO.Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            Tuple<IResponseMessage, TaskCompletionSource<object>> [] messages;

            lock (_messages)
            {
                // The newest callback replaces the old one, so SendAsync continues the read that
                // is currently waiting.
                _callback = callback;

                // With nothing queued or left over, this returns true with zero bytes read, and the
                // read is asked for again when SendAsync calls Continue.
                if (_messages.Count == 0 && _pending == null)
                {
                    bytesRead = 0;
                    return true;
                }

                // The queue is copied and cleared under the lock, so SendAsync can keep adding
                // while the copy is written without the lock held.
                messages = _messages.ToArray();
                _messages.Clear();
            }

            bytesRead = 0;
            int next = 0;

            // Fills the buffer CEF offered, first finishing any leftover event and then starting
            // queued ones in order. With 100 bytes offered and events of 60 and 70 bytes, the
            // first is written whole and its task completes. Then 40 bytes of the second go out,
            // and its other 30 stay in _pending for the next read.
            while (bytesRead < bytesToRead)
            {
                if (_pending == null)
                {
                    if (next == messages.Length)
                        break;

                    string data    = GetNamedEventBytes(messages[next].Item1);
                    _pending       = Encoding.UTF8.GetBytes(data);
                    _pendingOffset = 0;
                    _pendingTcs    = messages[next].Item2;
                    next++;
                }

                // Writes no more than what remains of the current event and no more than the space
                // left in CEF's buffer.
                int count = Math.Min(_pending.Length - _pendingOffset, bytesToRead - bytesRead);

                response.Write(_pending, _pendingOffset, count);
                response.Flush();

                bytesRead      += count;
                _pendingOffset += count;

                if (_pendingOffset == _pending.Length)
                {
                    _pending = null;

                    // Completed only after the last byte is written, so a sender awaiting
                    // SendAsync knows its whole event went to the stream.
                    _pendingTcs.SetResult(null);
                }
            }

            // Messages that did not fit go back to the front of the queue for the next read.
            if (next < messages.Length)
            {
                lock (_messages)
                {
                    // Walking backwards and inserting at index 0 keeps the leftovers in their
                    // original order and ahead of any message SendAsync added meanwhile.
                    for (int i = messages.Length - 1; i >= next; i--)
                        _messages.Insert(0, messages[i]);
                }
            }

            // Returns true even when nothing was written, so this handler never ends the event
            // stream by itself.
            return true;
        }

        /// <summary>
        /// Messages not yet written are cancelled, so their senders stop waiting. The close action
        /// runs every time the handler is disposed, so the owner learns the stream has gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(_callback != null)
                _callback.Dispose();

            lock (_messages)
            {
                _messages.ForEach(message => message.Item2.TrySetCanceled());
                _messages.Clear();
            }

            // TrySetCanceled does nothing if the last pending event already completed, so only the
            // sender of a half-written event sees cancellation.
            _pendingTcs?.TrySetCanceled();

            _connectionClose();
        }

        private static string GetNamedEventBytes(IResponseMessage message)
        {
            string eventName = GetEventBytes(message);

            var nameGetter = new EventNameGetter();
            message.Accept(nameGetter);

            string jsEventName = nameGetter.Result;

            // An OnEventMessage yields "event: onEvent", a newline, then "data: " with the JSON
            // and two newlines; the blank line ends the event.
            return $"event: {jsEventName}\n{eventName}";
        }

        private static string GetEventBytes(IResponseMessage message)
        {
            string json = JsonConvert.SerializeObject(message);
            return $"data: {json}\n\n";
        }

        private void Process(CefRequest request)
        {
            var postData = request.PostData;

            if (postData == null || postData.Count != 1)
            {
                int count = postData != null ? postData.Count : 0;
                Log.Error($"Received {count} items");

                return;
            }

            byte[] bytes = postData.GetElements()[0].GetBytes();
            string data  = Encoding.UTF8.GetString(bytes);

            Log.Debug($"String received '{data}'");
        }

        /// <summary>
        /// A visitor that maps each of the six response message types to the name written on the
        /// event line.
        /// </summary>
        private class EventNameGetter : IResponseMessageVisitor
        {
            public string Result { get; private set; }

            public void Visit(GenerateProxiesMessage message) => Result = "generateProxies";

            public void Visit(OnEventMessage message) => Result = "onEvent";

            public void Visit(OnNextNotificationMessage message) => Result = "onNext";

            public void Visit(OnErrorNotificationMessage message) => Result = "onError";

            public void Visit(OnCompleteNotificationMessage message) => Result = "onComplete";

            public void Visit(InvokeActionMessage message) => Result = "invokeAction";
        }
    }
}
