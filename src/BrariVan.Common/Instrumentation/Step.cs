/*
 * A timed unit of work with a name, a description, a start time and an elapsed time. The elapsed
 * time is a fixed base plus a running Stopwatch when the step is started. Started steps keep
 * measuring until Stop or Dispose halts the stopwatch. Unstarted steps, such as the aggregates
 * built by InstrumentationContext, report only their base time.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace BrariVan.Common.Instrumentation
{
    internal class Step : IDisposable
    {
        public int ThreadId { get; private set; }

        public string Name { get; private set; }

        public bool IsStopped { get; private set; }

        public bool IsSnapshot { get; private set; }

        public DateTime StartTime { get; private set; }

        public string Description { get; private set; }

        public DateTime StopTime
        {
            get
            {
                // Moves forward while the stopwatch runs. For example, StartTime 10:00:00.000 with
                // 250 ms elapsed gives 10:00:00.250.
                return StartTime.AddMilliseconds(ElapsedMilliseconds);
            }
        }

        public long ElapsedMilliseconds
        {
            get
            {
                return _stopwatch != null ?
                    _stopwatch.ElapsedMilliseconds + _baseElapsedTime : _baseElapsedTime;
            }
        }

        /// <summary>
        /// StartTime is UTC wall-clock time, while elapsed time comes from the Stopwatch.
        /// </summary>
        internal Step(string name)
            : this(name, DateTime.UtcNow)
        {
        }

        internal Step(string name, string description)
            : this(name, DateTime.UtcNow, description)
        {
        }

        internal Step(string name, DateTime startTime)
            : this(name, startTime, string.Empty)
        {
        }

        internal Step(string name, DateTime startTime, string description)
            : this(name, startTime, 0L, description, isSnapshot: false, isStarted: true)
        {
        }

        internal Step(string name, DateTime startTime, long elapsedTime, string description, bool isSnapshot = false, bool isStarted = true, int threadId = -1)
        {
            Name = name;
            StartTime = startTime;
            _baseElapsedTime = elapsedTime;
            Description = description;
            IsSnapshot = isSnapshot;

            if (isStarted)
            {
                _stopwatch = Stopwatch.StartNew();
            }

            // A threadId of -1 means the id of the thread running the constructor.
            ThreadId = (threadId != -1) ? threadId : ThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Unlike Dispose, this also sets IsStopped. Both can be called repeatedly, because
        /// stopping a stopped Stopwatch changes nothing.
        /// </summary>
        public Step Stop()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
            }

            IsStopped = true;
            return this;
        }

        /// <summary>
        /// Halts timing without setting IsStopped, so a using block can end a step.
        /// </summary>
        public void Dispose()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
            }
        }

        readonly Stopwatch _stopwatch;
        readonly long _baseElapsedTime;
    }
}
