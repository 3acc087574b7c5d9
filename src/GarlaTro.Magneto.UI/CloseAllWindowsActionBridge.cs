using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Bridge between the Magneto windows, which hand it their window messages, and the workspace
    /// side, which handles closing every window: Ctrl+Alt+F4 on a registered window, or several
    /// registered windows asked to close in one burst (the taskbar's "close all windows"), raise
    /// <see cref="CloseAll"/> once and the close messages are swallowed. Windows the intercepting
    /// side excludes close as usual, and nothing is intercepted before it starts intercepting.
    /// MagnetoUiMetadataProvider registers it as both interfaces.
    /// </summary>
    internal sealed class CloseAllWindowsActionBridge : ICloseAllWindowsConsumer, ICloseAllWindowsActionDetector, IDisposable
    {
        private const int ScClose = 0xF060;
        private const int WmSysKeyDown = 0x0104;
        private const int VkF4 = 0x73;

        /// <summary>
        /// Close requests to different windows closer together than this are one close-all.
        /// </summary>
        internal const int CloseAllBurstMilliseconds = 500;

        private static readonly ILog Logger = LogManager.GetLogger<CloseAllWindowsActionBridge>();

        private readonly object _access = new object();
        private readonly List<IWindow> _windows = new List<IWindow>();
        private readonly Func<int> _tickCount;
        private readonly Func<ModifierKeys> _modifiers;
        private Predicate<IWindow> _excludeFromCloseAllSequence;
        private IntPtr _lastCloseHandle;
        private int _lastCloseTick;
        private bool _closeAllRaised;

        public CloseAllWindowsActionBridge()
            : this(() => Environment.TickCount, () => Keyboard.Modifiers)
        {
        }

        internal CloseAllWindowsActionBridge(Func<int> tickCount, Func<ModifierKeys> modifiers)
        {
            _tickCount = tickCount;
            _modifiers = modifiers;
        }

        public event Action CloseAll;

        public void StartCloseAllActionIntercepting(Predicate<IWindow> excludeFromCloseAllSequence)
        {
            lock (_access)
            {
                _excludeFromCloseAllSequence = excludeFromCloseAllSequence ?? (_ => false);
            }
        }

        public void Register(IWindow windowToMonitor)
        {
            lock (_access)
            {
                if (!_windows.Contains(windowToMonitor))
                {
                    _windows.Add(windowToMonitor);
                }
            }
        }

        public void UnRegister(IWindow windowToMonitor)
        {
            lock (_access)
            {
                _windows.Remove(windowToMonitor);
            }
        }

        public bool HandleWindowMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            bool raise;
            lock (_access)
            {
                var window = _windows.FirstOrDefault(w => w.Handle == hWnd);
                if (_excludeFromCloseAllSequence == null || window == null || _excludeFromCloseAllSequence(window))
                {
                    return false;
                }

                if (msg == WmSysKeyDown && wParam.ToInt64() == VkF4 &&
                    (_modifiers() & (ModifierKeys.Control | ModifierKeys.Alt)) == (ModifierKeys.Control | ModifierKeys.Alt))
                {
                    raise = true;
                }
                else if (msg == (int)WindowsMessage.WM_SYSCOMMAND && (wParam.ToInt64() & 0xFFF0) == ScClose)
                {
                    var now = _tickCount();
                    var inBurst = _lastCloseHandle != IntPtr.Zero && _lastCloseHandle != hWnd &&
                                  unchecked(now - _lastCloseTick) < CloseAllBurstMilliseconds;
                    _lastCloseHandle = hWnd;
                    _lastCloseTick = now;
                    if (!inBurst)
                    {
                        _closeAllRaised = false;
                        return false;
                    }
                    // The rest of a burst is swallowed; close-all is raised once for it.
                    raise = !_closeAllRaised;
                    _closeAllRaised = true;
                    if (!raise)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }

            Logger.Info("Close all windows requested by the user");
            CloseAll?.Invoke();
            return true;
        }

        public void Dispose()
        {
            lock (_access)
            {
                _windows.Clear();
                _excludeFromCloseAllSequence = null;
            }
            CloseAll = null;
        }
    }
}
