/*
 * Hosts the login flow in a window and exposes its outcome as the Completion task. On load it
 * starts MainViewModel.Run with the window's own cancellation token. When that task ends, its
 * cancelled, faulted or successful state is copied into a TaskCompletionSource and the window
 * closes on the dispatcher. Closing the window first, or calling Cancel, marks Completion
 * cancelled and cancels the token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.UI.ViewModels;
using ILog = Common.Logging.ILog;

namespace BrariVan.Toolbar.Login.UI.Windows
{
    public partial class LoginWindow
    {
        private readonly MainViewModel _viewModel;
        private readonly AuthenticationContext _authenticationContext;

        private readonly CancellationTokenSource _cancel;
        private readonly TaskCompletionSource<AuthenticationContext> _tcs;

        public Task<AuthenticationContext> Completion => _tcs.Task;

        public LoginWindow(MainViewModel mainViewModel, AuthenticationContext authenticationContext)
        {
            _tcs = new TaskCompletionSource<AuthenticationContext>();
            _cancel = new CancellationTokenSource();

            _authenticationContext = authenticationContext;

            // DataContext is set before InitializeComponent so that bindings resolve against the
            // view model from the start.
            DataContext = _viewModel = mainViewModel;
            InitializeComponent();
            Loaded += OnLoaded;
            Closed += OnClosed;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Log.Info("Main window loaded, starting authentication flow.");

            // ContinueWith runs HandleCompletion off the UI thread here, which is why closing goes
            // through Dispatcher.Invoke.
            _viewModel?.Run(_authenticationContext, _cancel.Token)
                .ContinueWith(HandleCompletion);
            
            BringToFrontUtil.ActivateWindow(this);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Close is also called from HandleCompletion once the task is set, and in that case
            // nothing should be cancelled.
            if (_tcs.Task.IsCompleted)
            {
                Log.Info("Login window closed. Authentication is already completed.");
                return;
            }

            Log.Info("Login window closed, cancelling any in-progress authentication if any.");
            Cancel();
        }

        private void HandleCompletion(Task<AuthenticationContext> vmTask)
        {
            Log.Debug($"Authentication task completed with status: {vmTask.Status}");
            // The TrySet methods are used because Cancel may already have completed the task, and
            // a plain Set would then throw.
            switch (vmTask.Status)
            {
                case TaskStatus.Canceled:
                    _tcs.TrySetCanceled();
                    break;

                case TaskStatus.Faulted:
                    // vmTask.Exception is an AggregateException, so awaiting Completion rethrows
                    // that wrapper rather than the inner error.
                    _tcs.TrySetException(vmTask.Exception);
                    break;

                case TaskStatus.RanToCompletion:
                    _tcs.TrySetResult(vmTask.Result);
                    break;
            }


            Dispatcher.Invoke(Close);
        }

        private static readonly ILog Log = LogManager.GetLogger<LoginWindow>();

        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            Log.Debug("Minimize button clicked.");
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Log.Debug("Close button clicked.");
            Close();
        }

        public void Cancel()
        {
            // Completion is cancelled first so the waiting caller returns at once, even if the
            // flow is slow to observe its token; any later result from the flow is then dropped by
            // TrySetResult.
            _tcs.TrySetCanceled();
            _cancel?.Cancel();
        }
    }
}
