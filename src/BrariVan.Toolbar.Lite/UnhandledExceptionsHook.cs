/*
 * Routes failures from three sources to the log and then to an error dialog shown on the UI
 * dispatcher: the AppDomain's unhandled exceptions, task exceptions that nobody observed, and
 * exceptions raised on the given dispatcher. The handlers are attached in the constructor.
 * ShowErrorMessageBox queues the dialog with BeginInvoke, so it can be called from any thread. The
 * dialog appears only if MessageBoxService has been set. AppDomain and task failures also shut the
 * application down after the dialog closes. Dispatcher failures are marked handled and the
 * application keeps running.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Lite
{
    /// <summary>
    /// A class that hooks into all unhandled exceptions and shutdown the application silently.
    /// Provides functionality to show an error message box which can be shown by an outside
    /// entity that knows an error has occurred.
    /// </summary>
    public class UnhandledExceptionsHook : IUnhandledExceptionsHook
    {
        private static readonly ILog Log = LogManager.GetLogger<UnhandledExceptionsHook>();
        private readonly Dispatcher _dispatcher;

        /// <summary>Handles displaying of dialogs.</summary>
        public IMessageBoxService MessageBoxService { get; set; }

        /// <summary>
        /// Creates an instance of a unhandled exceptions hook.
        /// </summary>
        public UnhandledExceptionsHook(Dispatcher dispatcher)
        {
            // The dispatcher is required because every dialog and every shutdown is marshalled
            // through it.
            Argument.RequireNotNull(dispatcher, "dispatcher");

            _dispatcher = dispatcher;

            Log.Debug("Installing hooks for unhandled exceptions.");

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // TaskScheduler.UnobservedTaskException is a static event, so this instance handles
            // unobserved task failures for the whole process.
            TaskScheduler.UnobservedTaskException += UnobservedTaskException;

            _dispatcher.UnhandledException += DispatcherOnUnhandledException;
        }

        private void UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            var exception = unobservedTaskExceptionEventArgs.Exception;
            Log.Error("Unobserved Task exception.", exception);
            ShowErrorMessageBox();
            // Marking the exception observed stops the runtime from escalating it further. The
            // default shutdown in ShowErrorMessageBox still ends the application.
            unobservedTaskExceptionEventArgs.SetObserved();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exception = (Exception)unhandledExceptionEventArgs.ExceptionObject;
            Log.Error("Unhandled AppDomain exception.", exception);
            ShowErrorMessageBox();
        }

        private void DispatcherOnUnhandledException(
            object sender,
            DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            var exception = dispatcherUnhandledExceptionEventArgs.Exception;
            Log.Error("Unhandled Dispatcher exception.", exception);
            // Passing false keeps the application alive, and setting Handled stops the dispatcher
            // from treating the exception as fatal.
            ShowErrorMessageBox(false);
            dispatcherUnhandledExceptionEventArgs.Handled = true;
        }

        /// <summary>
        /// Shows error message box using <see cref="MessageBoxService"/>.
        /// Then shuts down gracefully if <paramref name="requiersShutdown"/> param is <c>true</c>.
        /// </summary>
        /// <param name="requiersShutdown">Whether application should shutdown.</param>
        public void ShowErrorMessageBox(bool requiersShutdown = true)
        {
            // The async lambda cast to Action runs as a fire-and-forget delegate on the dispatcher
            // thread. The caller returns immediately, and any shutdown happens only after the
            // awaited dialog closes.
            _dispatcher.BeginInvoke((Action)(async () =>
            {
                Log.DebugFormat("Show unhandled error message. Shutdown required: {0}", requiersShutdown);
                // The property is copied to a local once, so the null check and the Show call use
                // the same instance even if the property is reassigned meanwhile.
                var messageBoxService = MessageBoxService;
                if (messageBoxService != null)
                {
                    var userMessage = new UserMessage(
                        "LanriTia",
                        "An error occurred",
                          "The LanriTia encountered an error. " +
                          "Please try again and if the problem persists, restart the LanriTia or contact your support representative.",
                        FeedbackIcon.Error,
                        "Displayed if any uncaught exception occurs while Toolbar Lite is running (could be any unhandled exception dev team forgot to cover with try/catch block)",
                        "OK");
                    userMessage.Format();

                    await messageBoxService.Show(userMessage);
                }

                // Shutdown still happens when no MessageBoxService is set; only the dialog is
                // skipped.
                if (requiersShutdown)
                {
                    Log.Debug("Shutting down.");
                    // The process ends with exit code -1.
                    Application.Current.Shutdown(-1);
                }
            }));
        }
    }
}
