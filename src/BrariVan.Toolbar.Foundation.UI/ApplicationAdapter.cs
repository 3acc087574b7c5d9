/*
 * Wraps a WPF Application behind IApplication and IApplicationDebug, exposing its dispatcher, a
 * UI-thread task scheduler, the main window, shutdown and session-ending notification. The
 * constructor only queues two dispatcher callbacks, so TaskScheduler returns null and
 * SessionEnding is not forwarded until the dispatcher has processed them.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI
{
    public class ApplicationAdapter : IApplication, IApplicationDebug
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationAdapter>();
        private readonly global::System.Windows.Application _application;
        private readonly Dispatcher _dispatcher;
        private System.Threading.Tasks.TaskScheduler _taskScheduler;
        private IWindow _mainWindow;

        public ApplicationAdapter(global::System.Windows.Application application)
        {
            _application = application;
            _dispatcher = _application.Dispatcher;
            // Capturing the context inside the callback binds the scheduler to the dispatcher
            // thread, whichever thread built the adapter.
            _dispatcher.BeginInvoke((Action) (() =>
            {
                _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }));
            _dispatcher.BeginInvoke((Action) (() =>
            {
                _application.SessionEnding += (sender, args) => SessionEnding?.Invoke(sender, args);
            }));
        }

        public event SessionEndingCancelEventHandler SessionEnding;

        public void RaiseLogOff()
        {
            // The args type has no public constructor, so its non-public one taking a reason is
            // located by reflection.
            var constructor = typeof(SessionEndingCancelEventArgs).GetConstructor(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                null,
                new [] { typeof(ReasonSessionEnding) },
                null
            );
            SessionEndingCancelEventArgs args =
                (SessionEndingCancelEventArgs) constructor.Invoke(new object[]
                {
                    ReasonSessionEnding.Logoff
                });
            // Only this adapter's subscribers are notified; the Application itself raises nothing.
            SessionEnding?.Invoke(_application, args);
        }

        public IWindow MainWindow
        {
            get => _mainWindow;
            set
            {
                _mainWindow = value;
                // A non-Window value sets Application.MainWindow to null while the getter still
                // returns it.
                _application.MainWindow = value as Window;
            }
        }

        public async Task Shutdown(int exitCode = 0)
        {
            await TaskHelper.RunInMainContext(() =>
            {
                Log.DebugFormat("Invoking Application.Current.Shutdown(exitCode: {0}).", exitCode);
                _application.Shutdown(exitCode);
            });
        }

        public Dispatcher Dispatcher => _dispatcher;
        public TaskScheduler TaskScheduler => _taskScheduler;
    }
}
