/*
 * Starts a dedicated STA thread that runs its own WPF dispatcher loop, and returns an IUiThread
 * once that loop is live. Create starts the thread and returns a task at once. StartThread queues
 * OnThreadStarted on the new dispatcher and then blocks in Dispatcher.Run. OnThreadStarted
 * therefore runs inside the loop, where it builds a UiTaskScheduler and a UiThread and completes
 * the task. The resulting UiThread's TaskFactory runs work on that thread, and its close task
 * completes when the dispatcher's shutdown finishes.
 */
namespace GarlaTro.UI
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    using BrariVan.Common;

    using GarlaTro.UI.Contracts;

    internal sealed class UiThreadFactory : IFactory<Task<IUiThread>>
    {
        public Task<IUiThread> Create()
        {
            var threadSource = new TaskCompletionSource<IUiThread>();
            var thread = new Thread(StartThread);
            // WPF requires an STA thread, and the apartment state has to be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(threadSource);

            return threadSource.Task;
        }

        private static void StartThread(object param)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            // The call is only queued here; it runs once Dispatcher.Run starts pumping, so
            // SynchronizationContext.Current is set by then.
            dispatcher.BeginInvoke(
                new Action<TaskCompletionSource<IUiThread>>(OnThreadStarted),
                param);
            // Run blocks until the dispatcher shuts down, after which the thread ends.
            Dispatcher.Run();
        }

        private static void OnThreadStarted(
            TaskCompletionSource<IUiThread> threadSource)
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;

            var dispatcher = Dispatcher.CurrentDispatcher;
            var scheduler = new UiTaskScheduler(
                threadId,
                SynchronizationContext.Current);
            var uiThread = new UiThread(
                threadId,
                dispatcher,
                scheduler);

            // SetResult is called once per thread, so the non-Try form cannot conflict.
            threadSource.SetResult(uiThread);
        }

        private sealed class UiThread : IUiThread
        {
            private readonly int _threadId;

            private readonly Dispatcher _dispatcher;

            private readonly TaskFactory _taskFactory;

            /// <summary>
            /// Completes with the thread id when the dispatcher's shutdown has finished.
            /// </summary>
            private readonly TaskCompletionSource<int> _closeTaskSource;

            public UiThread(
                int threadId,
                Dispatcher dispatcher,
                TaskScheduler scheduler)
            {
                _threadId = threadId;
                _dispatcher = dispatcher;
                _taskFactory = new TaskFactory(scheduler);
                _closeTaskSource = new TaskCompletionSource<int>();

                // The subscription lets the close task complete whether shutdown comes from
                // CloseAsync or from elsewhere.
                _dispatcher.ShutdownFinished += OnThreadClosed;
            }

            public int Id
            {
                get { return _threadId; }
            }

            public bool IsClosed
            {
                get { return _closeTaskSource.Task.IsCompleted; }
            }

            public TaskFactory TaskFactory
            {
                get { return _taskFactory; }
            }

            public Task CloseAsync()
            {
                // Shutdown is requested only once; repeated calls just return the same close task.
                if (!_dispatcher.HasShutdownStarted && !_dispatcher.HasShutdownFinished)
                {
                    _dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
                }

                return _closeTaskSource.Task;
            }

            private void OnThreadClosed(object sender, EventArgs e)
            {
                // Unsubscribing releases the handler once the dispatcher is done; TrySetResult
                // tolerates a second completion.
                _dispatcher.ShutdownFinished -= OnThreadClosed;
                _closeTaskSource.TrySetResult(_threadId);
            }
        }
    }
}
