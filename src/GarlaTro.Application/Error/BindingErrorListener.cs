using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Application.Error
{
    /// <summary>
    ///     Class <see cref="BindingErrorListener" /> is used for listening trace events, and handling them using
    ///     <see cref="IExceptionHandlingStrategy" />.
    /// </summary>
    internal sealed class BindingErrorListener : TraceListener
    {
        /// <summary>
        ///     Field _exceptionHandlingStrategy holds instance of exception handling strategy
        ///     <see cref="IExceptionHandlingStrategy" />
        /// </summary>
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;

        /// <summary>
        ///     Field _eventTypeFilter holds instance of event type instance <see cref="TraceEventType" />
        /// </summary>
        private readonly TraceEventType _eventTypeFilter;

        /// <summary>
        ///     Field _handledEvents holds unique events
        /// </summary>
        private readonly HashSet<int> _handledEvents = new HashSet<int>();

        /// <summary>
        ///     Field _taskFactory holds instance of task factory <see cref="TaskFactory" />
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BindingErrorListener" /> class.
        /// </summary>
        /// <param name="exceptionHandlingStrategy">The exceptionHandlingStrategy instance.</param>
        /// <param name="eventTypeFilter">The event type filter.</param>
        /// <param name="taskFactory">The task factory instance.</param>
        public BindingErrorListener(IExceptionHandlingStrategy exceptionHandlingStrategy, TraceEventType eventTypeFilter,
            TaskFactory taskFactory)
        {
            // The event type filter is a value type and needs no check; the task factory and
            // strategy must not be null because both are used on every handled event.
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");

            _taskFactory = taskFactory;
            _eventTypeFilter = eventTypeFilter;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
        }

        #region Overrides of TraceListener

        /// <summary>
        ///     When overridden in a derived class, writes the specified message to the listener you create in the derived class.
        /// </summary>
        /// <param name="message">A message to write.</param>
        public override void Write(string message)
        {
        }

        /// <summary>
        ///     When overridden in a derived class, writes the specified message to the listener you create in the derived class,
        ///     followed by a line terminator.
        /// </summary>
        /// <param name="message">A message to write.</param>
        public override void WriteLine(string message)
        {
        }

        /// <summary>
        ///     Writes trace information, a data object and event information to the listener specific output.
        /// </summary>
        /// <param name="eventCache">
        ///     A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process
        ///     ID, thread ID, and stack trace information.
        /// </param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">
        ///     One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of
        ///     event that has caused the trace.
        /// </param>
        /// <param name="id">A numeric identifier for the event.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            // The id-only overload has no message, so the resulting exception carries an empty
            // message.
            if (ShouldBeHandled(eventType, id))
            {
                Handle(eventCache, eventType, source, string.Empty);
            }
        }

        /// <summary>
        ///     Writes trace information, a message, and event information to the listener specific output.
        /// </summary>
        /// <param name="eventCache">
        ///     A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process
        ///     ID, thread ID, and stack trace information.
        /// </param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">
        ///     One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of
        ///     event that has caused the trace.
        /// </param>
        /// <param name="id">A numeric identifier for the event.</param>
        /// <param name="message">A message to write.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (ShouldBeHandled(eventType, id))
            {
                Handle(eventCache, eventType, source, message);
            }
        }

        /// <summary>
        ///     Writes trace information, a formatted array of objects and event information to the listener specific output.
        /// </summary>
        /// <param name="eventCache">
        ///     A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process
        ///     ID, thread ID, and stack trace information.
        /// </param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">
        ///     One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of
        ///     event that has caused the trace.
        /// </param>
        /// <param name="id">A numeric identifier for the event.</param>
        /// <param name="format">
        ///     A format string that contains zero or more format items, which correspond to objects in the
        ///     <paramref name="args" /> array.
        /// </param>
        /// <param name="args">An object array containing zero or more objects to format.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format,
            params object[] args)
        {
            if (ShouldBeHandled(eventType, id))
            {
                // The message is formatted with the invariant culture, so reported text does not
                // depend on the user's culture.
                Handle(eventCache, eventType, source, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        #endregion

        /// <summary>
        ///     Method ShouldBeHandled verifies whether given event should be handled.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <param name="id">The event id.</param>
        /// <returns>True if the event passes the filter and has not been handled yet, otherwise false.</returns>
        private bool ShouldBeHandled(TraceEventType eventType, int id)
        {
            // The event passes only if all of its type bits are within the filter mask; for
            // example, with Critical, Error and Warning in the filter, an Information event is
            // dropped.
            if ((eventType & _eventTypeFilter) != eventType)
            {
                return false;
            }

            // Trace events can arrive from several threads and HashSet is not thread-safe, so the
            // check-and-add must be atomic.
            lock (_handledEvents)
            {
                // Each event id is handled at most once for the listener's lifetime; later events
                // with the same id are ignored even if their messages differ, and the set only
                // grows.
                return _handledEvents.Add(id);
            }
        }

        /// <summary>
        ///     Method Handle handles given trace event.
        /// </summary>
        /// <param name="eventCache">
        ///     A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process
        ///     ID, thread ID, and stack trace information.
        /// </param>
        /// <param name="eventType">
        ///     One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of
        ///     event that has caused the trace.
        /// </param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="message">A message to write.</param>
        private void Handle(TraceEventCache eventCache, TraceEventType eventType, string source, string message)
        {
            // eventCache.Callstack is read here on the tracing thread, because the stack would be
            // lost once the work moves to the task.
            var error = new BindingException(message, eventType, eventCache.Callstack)
            {
                Source = source
            };

            // Handling is queued on the task factory so the strategy runs off the tracing call; if
            // the strategy rethrows, the exception ends up in the task, not in the binding code
            // that traced it.
            _taskFactory.StartNew(() =>
            {
                _exceptionHandlingStrategy.HandleOrRethrow(error);
            });
        }
    }
}
