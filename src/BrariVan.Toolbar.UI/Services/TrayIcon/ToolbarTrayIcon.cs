/*
 * Wraps a WPF taskbar icon so that other threads can set its tooltip, show one toast at a time and
 * close it, with each operation marshalled to the main thread through the scheduler. A toast is
 * tracked by a single TaskCompletionSource field. Toast creates it. The notification window's
 * Closed event, or the icon's balloon click and close events, complete it via CompleteToastTask,
 * which clears the field so the next toast can start. Double clicks are forwarded through the
 * TrayMouseDoubleClick event.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using Hardcodet.Wpf.TaskbarNotification;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

internal class ToolbarTrayIcon : IToolbarTrayIcon
{
    private readonly TaskbarIcon _icon;
    /// <summary>
    /// Non-null exactly while a toast is pending; it is read and written only after VerifyAccess,
    /// on the icon's thread.
    /// </summary>
    private TaskCompletionSource<ToastResult>? _toastShownCompletionSource;
    private readonly IMainThreadScheduler _mainThreadScheduler;

    /// <summary>
    /// Starts with an empty handler so raising it needs no null check.
    /// </summary>
    public event Action TrayMouseDoubleClick = () => { };

    public ToolbarTrayIcon(TaskbarIcon icon, IMainThreadScheduler mainThreadScheduler)
    {
        _icon = icon;
        _mainThreadScheduler = mainThreadScheduler;

        _icon.TrayBalloonTipClosed += IconOnTrayBalloonTipClosed;
        _icon.TrayBalloonTipClicked += IconOnTrayBalloonTipClicked;
        _icon.TrayMouseDoubleClick += IconOnTrayMouseDoubleClick;
    }

    public void Close()
    {
        // Handlers are removed before Dispose so that late icon events cannot complete a toast
        // after closing.
        _mainThreadScheduler.Invoke(
            () =>
            {
                _icon.TrayBalloonTipClosed -= IconOnTrayBalloonTipClosed;
                _icon.TrayBalloonTipClicked -= IconOnTrayBalloonTipClicked;
                _icon.TrayMouseDoubleClick -= IconOnTrayMouseDoubleClick;

                _icon.Dispose();
            });
    }

    public async Task<ToastResult> Toast(string title, string message)
    {
        Task<ToastResult>? completionTask = null;

        // The toast task is only assigned inside this callback, so it is read once the scheduled
        // callback has completed.
        Task invokeTask = _mainThreadScheduler.InvokeAsync(
            () =>
            {
                _icon.VerifyAccess();

                if (_toastShownCompletionSource != null)
                {
                    // A second toast while one is pending throws inside the scheduled callback
                    // instead of replacing the first completion source; TrayIconController chains
                    // its toasts so each starts after the previous one has completed.
                    throw new InvalidOperationException("Cannot show more than one toast at a time");
                }

                _toastShownCompletionSource = new TaskCompletionSource<ToastResult>();
                completionTask = _toastShownCompletionSource.Task;

                var toastNotificationWindow = new ToastNotificationWindow(title, message, 5);
                // Both the timer and the close button end in Closed, so this path reports
                // ToastResult.Closed; Clicked comes only from the icon's balloon click event.
                toastNotificationWindow.Closed += (s, e) => CompleteToastTask(ToastResult.Closed);
                toastNotificationWindow.Show();
            });

        await invokeTask.ConfigureAwait(false);
        return await completionTask!.ConfigureAwait(false);
    }

    public Task SetToolTip(string toolTip)
    {
        return _mainThreadScheduler.InvokeAsync(() => _icon.ToolTipText = toolTip);
    }

    private void IconOnTrayMouseDoubleClick(object sender, RoutedEventArgs routedEventArgs)
    {
        TrayMouseDoubleClick();
    }

    private void IconOnTrayBalloonTipClicked(object sender, RoutedEventArgs routedEventArgs)
    {
        CompleteToastTask(ToastResult.Clicked);
    }

    private void IconOnTrayBalloonTipClosed(object sender, RoutedEventArgs routedEventArgs)
    {
        CompleteToastTask(ToastResult.Closed);
    }

    private void CompleteToastTask(ToastResult toastResult)
    {
        // A second completion for the same toast finds the field null and is ignored, so SetResult
        // is never called twice.
        _icon.VerifyAccess();

        if (_toastShownCompletionSource == null)
        {
            return;
        }

        _toastShownCompletionSource.SetResult(toastResult);
        _toastShownCompletionSource = null;
    }
}
