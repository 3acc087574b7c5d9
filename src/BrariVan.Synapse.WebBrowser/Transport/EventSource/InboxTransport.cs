using System;
using System.Threading;

using BrariVan.Synapse.WebBrowser.Transport.Message;

using Common.Logging;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource {
    /// <summary>
    /// Inbox backed by a Reactive subject: posted requests go only to observers subscribed at that
    /// moment and are not buffered.
    /// </summary>
    public sealed class InboxTransport: IInboxTransport, IMessageInbox {
        private readonly System.Reactive.Subjects.Subject<IRequestMessage> _subject;
        private int _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="InboxTransport"/> class.
        /// </summary>
        public InboxTransport(){
            _subject = new System.Reactive.Subjects.Subject<IRequestMessage>();
        }

        public IObservable<IRequestMessage> Messages {
            get { return _subject; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose(){
            // The compare-exchange makes Dispose run once even under concurrent calls, so the
            // subject completes only once.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
            {
                _subject.OnCompleted();
                _subject.Dispose();
            }
        }


        /// <summary>
        /// Posts the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Post(IRequestMessage message){
            // No disposed check here; posting after Dispose reaches the disposed subject.
            _subject.OnNext(message);
        }
    }
}
