using System;
using Microsoft.Win32;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    /// <summary>
    /// Tells whether the user's session was locked (true) or unlocked (false), from the system's
    /// session switch events, between Start and Dispose.
    /// </summary>
    internal sealed class SessionLockMonitor : IDisposable
    {
        private bool _started;

        public event Action<bool> SessionLockStateChanged;

        public void Start()
        {
            if (_started)
                return;
            SystemEvents.SessionSwitch += OnSessionSwitch;
            _started = true;
        }

        public void Dispose()
        {
            if (_started)
                SystemEvents.SessionSwitch -= OnSessionSwitch;
            _started = false;
        }

        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
                SessionLockStateChanged?.Invoke(true);
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
                SessionLockStateChanged?.Invoke(false);
        }
    }
}
