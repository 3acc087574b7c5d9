using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// Helper class for declaring main thread and retrieving current thread context (main or threadpool).
    /// </summary>
    public static class ThreadContext
    {
        private const string MainThreadName = "UI";

        private static readonly ILog Log = LogManager.GetLogger(typeof(ThreadContext));

        private static SynchronizationContext _mainSyncContext;
        /// <summary>
        /// Until CaptureAndNameAsMain runs, continuations meant for the main thread go to the
        /// default thread-pool scheduler.
        /// </summary>
        private static TaskScheduler _mainTaskScheduler = TaskScheduler.Default;

        /// <summary>
        /// Declares calling thread as main (UI) thread and captures current synchronization context.
        /// </summary>
        /// <example>
        /// Call this method while being on main thread before any async/await begins execution.
        /// Actually, it should be called as a first statement in .NET application, e.g., in <code>Main</code> method.
        /// </example>
        public static void CaptureAndNameAsMain()
        {
            var thread = Thread.CurrentThread;
            Log.InfoFormat("Capturing main (UI) synchronization context from the current thread...");

            // A thread name can be set only once, so an existing name is kept and only logged.
            if (thread.Name == null)
            {
                thread.Name = MainThreadName;
            }
            else
            {
                Log.Warn("Current thread already has name, cannot rename it to '"+MainThreadName+"'.");
            }

            // If no synchronization context is installed yet, a default one is installed so that
            // IsMain does not also match thread-pool code.
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            }
            _mainSyncContext = SynchronizationContext.Current;

            // The current thread always has a synchronization context at this point.
            _mainTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            
            Log.InfoFormat("Main synchronization context is captured. Main synchronization context: {0}, task scheduler: {1}.", 
                _mainSyncContext, _mainTaskScheduler);
        }

        /// <summary>
        /// Gets main task scheduler or default if thread was not attached as main.
        /// </summary>
        internal static TaskScheduler MainTaskScheduler
        {
            get { return _mainTaskScheduler; }
        }

        /// <summary>
        /// Determines if current context is main synchononization (UI) context.
        /// </summary>
        public static bool IsMain()
        {
            // Compared by reference, so a thread sharing the captured context instance counts as
            // main.
            return SynchronizationContext.Current == _mainSyncContext;
        }

        /// <summary>
        /// Determines if current context is a threadpool.
        /// </summary>
        public static bool IsThreadPool()
        {
            // Only true when no context is installed; a non-UI custom context counts as neither.
            return SynchronizationContext.Current == null;
        }

        /// <summary>
        /// Ensures that current method is being invoked from main thread. Throws <see cref="InvalidOperationException"/> otherwise.
        /// </summary>
        public static void EnsureMain()
        {
            if (!IsMain())
            {
                throw new InvalidOperationException("Method must be called from main sync context, but is called from another context.");
            }
        }
    }
}
