/*
 * Tests that a client window can be re-parented under a window created by the host, with both
 * sides driven by window messages. On the host side, Initialize creates a WPF window that is never
 * shown, running on its own STA thread, and puts its HWND into CheckIpcParams. PerformCheck then
 * polls that window every 100 ms until it has a direct child and posts WM_CLOSE to it. The client
 * stores the HWND in IsCheckRequired. Launch then creates its own window, retries SetParent until
 * it succeeds and waits for that window's dispatcher to shut down, which the host's WM_CLOSE
 * brings about.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks.Components
{
    internal class SetParentWindowChecker : IComponentIpcChecker, IComponentHostIpcChecker
    {
        private static readonly ILog Log = LogManager.GetLogger<SetParentWindowChecker>();
        private readonly ITimedTaskFactory _timedTaskFactory;
        /// <summary>
        /// The host-side parent window; its thread keeps pumping messages until Dispose closes the
        /// window.
        /// </summary>
        private CreatedWindowInfo _parentWindowInfo;
        /// <summary>
        /// Client-side copy of the host's HWND, set by IsCheckRequired before Launch uses it.
        /// </summary>
        private IntPtr _parentWindowHwnd;

        public string Name => "set_parent_window";

        public SetParentWindowChecker(ITimedTaskFactory timedTaskFactory)
        {
            _timedTaskFactory = timedTaskFactory;
        }
        async Task IComponentHostIpcChecker.Initialize(CheckIpcParams checkIpcParams)
        {
            _parentWindowInfo = await CreateWindowAsync();
            var windowHwnd = _parentWindowInfo.WindowHwnd;
            Log.Info($"Created Parent window with Hwnd {windowHwnd}");
            checkIpcParams.ParentWindowHwnd = windowHwnd;
        }

        async Task IHostIpcChecker.PerformCheck(CancellationToken cancellationToken)
        {
            var windowHwnd = _parentWindowInfo.WindowHwnd;
            var nativeParentWindow = new NativeWindow(windowHwnd);

            var attempt = 0;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Only the first direct child is taken; null means the client has not yet
                // re-parented its window.
                var child = nativeParentWindow.GetDirectChildren().FirstOrDefault();
                // Because of the post-increment, logging happens on passes 1, 11, 21 and so on: on
                // the first pass attempt is 0, the test holds, and the logged value is already 1.
                if (attempt++ % 10 == 0)
                {
                    Log.Info($"Attempt {attempt} to get child HWND {child?.Hwnd}");
                }

                if (child != null)
                {
                    Log.Info($"Get HWND of child window: {child.Hwnd} at {attempt} attempt. Sending close message");
                    // Closing the child fires its Closed handler in the client, which shuts down
                    // that window's dispatcher and lets the client's Launch finish.
                    CloseWindow(child.Hwnd);
                    break;
                }

                await _timedTaskFactory.Delay(100, cancellationToken);
            }
        }
        bool IComponentClientIpcChecker.IsCheckRequired(CheckIpcParams checkIpcParams)
        {
            if (checkIpcParams.ParentWindowHwnd == null)
                return false;
            if (checkIpcParams.ParentWindowHwnd.Value == IntPtr.Zero)
                return false;

            _parentWindowHwnd = checkIpcParams.ParentWindowHwnd.Value;
            return true;
        }

        async Task IClientIpcChecker.Launch(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var childWindowInfo = await CreateWindowAsync();
            // The using posts WM_CLOSE to the child on every exit, so a failed or cancelled
            // SetParent still ends the child window's thread.
            using (childWindowInfo)
            {
                await SetParentWindowAsync(_parentWindowHwnd, childWindowInfo.WindowHwnd, cancellationToken);

                // Completes once the host closes this window through the parent it found; on
                // cancellation, the window is closed from here instead.
                await childWindowInfo.GetWaitTillDispatcherShutdownAsync(cancellationToken);
                Log.Info("SetParentWindowChecker.Launch successfully finished");
            }
        }

        private static Task<CreatedWindowInfo> CreateWindowAsync()
        {
            Log.Info("Creating window with separate thread");

            // The result is set from inside the new thread, so callers get the window info as soon
            // as the handle exists while that thread goes on to run its message loop.
            var createdWindowInfoTaskCompletionSource = new TaskCompletionSource<CreatedWindowInfo>();

            var thread = new Thread(() =>
            {
                var createdWindow = new Window();
                var windowHwnd = GetWindowHwnd(createdWindow);
                Log.Info($"Window with HWND {windowHwnd} have been created");

                EventHandler closeHandler = null;

                closeHandler = (sender, args) =>
                {
                    Log.Info("Received close signal");
                    // The handler removes itself before shutting down the dispatcher, so it runs
                    // only once; Send is the highest priority, so the shutdown is queued ahead of
                    // other work.
                    createdWindow.Closed -= closeHandler;
                    createdWindow.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
                };
                createdWindow.Closed += closeHandler;

                var waitForWindowCloseTaskCompletionSource = new TaskCompletionSource();
                createdWindowInfoTaskCompletionSource.SetResult(new CreatedWindowInfo(createdWindow, windowHwnd, waitForWindowCloseTaskCompletionSource.Task));

                Log.Info("Calling Dispatcher.Run");
                // Blocks this thread in the message loop until BeginInvokeShutdown from the Closed
                // handler ends it.
                Dispatcher.Run();
                Log.Info("Dispatcher finished run");

                // Signalled only after the loop ends, so the Task held by CreatedWindowInfo marks
                // the end of the window's thread.
                waitForWindowCloseTaskCompletionSource.Complete();
            });

            // WPF windows need an STA thread, and the apartment must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return createdWindowInfoTaskCompletionSource.Task;
        }

        private async Task SetParentWindowAsync(IntPtr newParentWindowHwnd, IntPtr childWindowHwnd, CancellationToken cancellationToken)
        {
            Log.Info($"Started trying to set parent {newParentWindowHwnd} to the window {childWindowHwnd}");
            var attemptCounter = 0;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // SetParent returns zero on failure; the loop retries every 100 ms until it
                // succeeds or the token is cancelled.
                if (WindowsAPI.SetParent(childWindowHwnd, newParentWindowHwnd) == IntPtr.Zero)
                {
                    if (attemptCounter % 10 == 0)
                    {
                        Log.Warn($"Failed to set parent {newParentWindowHwnd} to the child {childWindowHwnd} at {attemptCounter} attempt");
                    }
                    await _timedTaskFactory.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);
                }
                else
                {
                    Log.Info($"Successfully set new parent window at {attemptCounter} attempt");
                    break;
                }

                attemptCounter++;
            }
        }

        private static IntPtr GetWindowHwnd(Window window)
        {
            var wih = new WindowInteropHelper(window);
            wih.EnsureHandle();
            return wih.Handle;
        }

        private class CreatedWindowInfo : IDisposable
        {
            private readonly Task _waitTillDispatcherShutdownAsync;

            public CreatedWindowInfo(Window window, IntPtr windowHwnd, Task waitTillDispatcherShutdownAsync)
            {
                Window = window;
                WindowHwnd = windowHwnd;
                _waitTillDispatcherShutdownAsync = waitTillDispatcherShutdownAsync;
            }

            public Window Window { get; }
            public IntPtr WindowHwnd { get; }

            public async Task GetWaitTillDispatcherShutdownAsync(CancellationToken cancellationToken)
            {
                // On cancel, the registration posts WM_CLOSE to this window, which ends the
                // dispatcher and so the awaited Task; disposing the registration after the wait
                // stops a later cancel from acting.
                using (cancellationToken.Register(() =>
                {
                    Log.Info("Got cancellationToken cancel request. Closing window");
                    CloseWindow();
                }))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await _waitTillDispatcherShutdownAsync;
                }
            }

            private void CloseWindow()
            {
                SetParentWindowChecker.CloseWindow(WindowHwnd);
            }

            public void Dispose()
            {
                CloseWindow();
            }
        }

        private static void CloseWindow(IntPtr hwnd)
        {
            // PostMessage queues WM_CLOSE and returns without waiting for the window to handle it.
            WindowsAPI.PostMessage(hwnd, Msg.WM_CLOSE, 0, 0);
        }

        void IDisposable.Dispose()
        {
            // Posts WM_CLOSE to the parent window, which ends its thread; the null check covers
            // the client role, where no parent window exists.
            _parentWindowInfo?.Dispose();
            _parentWindowInfo = null;
        }
    }
}
