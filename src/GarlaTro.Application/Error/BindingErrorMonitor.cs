using System;
using System.Diagnostics;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Application.Error
{
    /// <summary>
    ///     Class <see cref="BindingErrorMonitor" /> is used for monitoring WPF binding errors. Consumer needs to handle
    ///     specific error handling strategy.
    /// </summary>
    public sealed class BindingErrorMonitor : IDisposable
    {
        /// <summary>
        ///     Field <see cref="_listener" /> holds instance of binding error listener <see cref="BindingErrorListener" />.
        /// </summary>
        private readonly BindingErrorListener _listener;

        /// <summary>
        ///     Field <see cref="_originalSwitchLevel" /> holds value of original switch source level
        ///     <see cref="SourceSwitch.Level" /> value.
        /// </summary>
        private readonly SourceLevels _originalSwitchLevel;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BindingErrorMonitor" /> class.
        /// </summary>
        /// <param name="exceptionHandlingStrategy">The exceptionHandlingStrategy instance.</param>
        /// <param name="taskFactory">The task factory instance.</param>
        public BindingErrorMonitor(IExceptionHandlingStrategy exceptionHandlingStrategy, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");

            // Listen to <see cref="PresentationTraceSources.DataBindingSource" /> binding source
            // since these messages are send to this source trace.
            _originalSwitchLevel = PresentationTraceSources.DataBindingSource.Switch.Level;
            // The filter matches the source level set below, so only warnings and above reach the
            // strategy.
            _listener = new BindingErrorListener(exceptionHandlingStrategy,
                TraceEventType.Critical | TraceEventType.Error | TraceEventType.Warning, taskFactory);
            // The listener must be added before the level is raised so that no warning emitted in
            // between goes unseen.
            PresentationTraceSources.DataBindingSource.Listeners.Add(_listener);
            // Raises the data binding source to Warning so that binding failures are traced at
            // all; the previous level was saved above so Dispose can restore it.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Warning;
        }

        /// <summary>
        ///     Disposes binding error monitor.
        /// </summary>
        public void Dispose()
        {
            // Detaching the listener and restoring the level returns the process-wide trace source
            // to its prior state; events already queued on the task factory may still run after
            // this.
            PresentationTraceSources.DataBindingSource.Listeners.Remove(_listener);
            PresentationTraceSources.DataBindingSource.Switch.Level = _originalSwitchLevel;
        }
    }
}
