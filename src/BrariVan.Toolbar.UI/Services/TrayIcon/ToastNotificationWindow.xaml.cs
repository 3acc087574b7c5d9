/*
 * Shows a small notification window with a title and message in the bottom-right corner of the
 * work area, and closes it after displaySeconds or when its close button is pressed.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

public partial class ToastNotificationWindow
{
    private DispatcherTimer? _closeTimer;

    public ToastNotificationWindow(string title, string message, double displaySeconds = 4)
    {
        InitializeComponent();

        TxtTitle.Text = title;
        TxtMessage.Text = message;

        Loaded += (s, e) =>
        {
            Rect workArea = SystemParameters.WorkArea;

            // Placement waits for Loaded because ActualWidth and ActualHeight are only measured
            // then; with a work area ending at x=1920 and a 300-wide window, Left is 1920 - 300 -
            // 10 = 1610.
            Left = workArea.Right - ActualWidth - 10;
            Top = workArea.Bottom - ActualHeight - 10;

            _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(displaySeconds) };
            _closeTimer.Tick += CloseTimer_Tick;
            _closeTimer.Start();
        };
    }

    private void CloseTimer_Tick(object? sender, EventArgs e)
    {
        // Stopping first keeps the timer from ticking again on a closed window.
        _closeTimer!.Stop();
        Close();
    }

    private void BtnClose_Click(object sender, RoutedEventArgs e)
    {
        // The timer only exists after Loaded, hence the null check.
        _closeTimer?.Stop();
        Close();
    }
}
