// Stand-in for Log4Net.Async: AsyncForwardingAppender queues each event (its volatile fields fixed on the
// calling thread as Fix says) and writes it to the attached appenders on one background thread.
using System.Collections.Concurrent;
using System.Threading;
using log4net.Appender;
using log4net.Core;

namespace Log4Net.Async
{
    public sealed class AsyncForwardingAppender : ForwardingAppender
    {
        private readonly BlockingCollection<LoggingEvent> _queue = new BlockingCollection<LoggingEvent>();
        private Thread _worker;

        public AsyncForwardingAppender()
        {
            Fix = FixFlags.Partial;
        }

        public FixFlags Fix { get; set; }

        public override void ActivateOptions()
        {
            base.ActivateOptions();

            if (_worker != null)
            {
                return;
            }

            _worker = new Thread(() =>
            {
                foreach (var loggingEvent in _queue.GetConsumingEnumerable())
                {
                    base.Append(loggingEvent);
                }
            }) { IsBackground = true, Name = "AsyncForwardingAppender " + Name };
            _worker.Start();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            loggingEvent.Fix = Fix;
            _queue.Add(loggingEvent);
        }

        protected override void Append(LoggingEvent[] loggingEvents)
        {
            foreach (var loggingEvent in loggingEvents)
            {
                Append(loggingEvent);
            }
        }

        protected override void OnClose()
        {
            // Writes what is queued before the attached appenders close.
            _queue.CompleteAdding();
            _worker?.Join();
            base.OnClose();
        }
    }
}
