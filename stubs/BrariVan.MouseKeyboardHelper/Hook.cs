// Stand-in for the maker's global hook library (BrariVan.MouseKeyboardHelper), used by
// src/BrariVan.Controls' GlobalHook: Hook.GlobalEvents() installs low-level keyboard
// and mouse hooks for the desktop and raises KeyDown and MouseDownExt until it is disposed.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BrariVan.MouseKeyboardHelper
{
    public interface IKeyboardMouseEvents : IDisposable
    {
        event KeyEventHandler KeyDown;

        event EventHandler<MouseEventExtArgs> MouseDownExt;
    }

    /// <summary>
    /// A mouse button press seen by the global hook; Clicked is true for a press of a button.
    /// </summary>
    public class MouseEventExtArgs : MouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }

        public bool Clicked => Clicks > 0;
    }

    public static class Hook
    {
        public static IKeyboardMouseEvents GlobalEvents()
        {
            return new GlobalEventsHook();
        }

        private sealed class GlobalEventsHook : IKeyboardMouseEvents
        {
            private const int WhKeyboardLl = 13;
            private const int WhMouseLl = 14;
            private const int WmKeyDown = 0x0100;
            private const int WmSysKeyDown = 0x0104;
            private const int WmLButtonDown = 0x0201;
            private const int WmRButtonDown = 0x0204;
            private const int WmMButtonDown = 0x0207;

            private readonly HookProc _keyboardProc;
            private readonly HookProc _mouseProc;
            private IntPtr _keyboardHook;
            private IntPtr _mouseHook;

            public GlobalEventsHook()
            {
                _keyboardProc = OnKeyboard;
                _mouseProc = OnMouse;
                var module = GetModuleHandle(Process.GetCurrentProcess().MainModule?.ModuleName);
                _keyboardHook = SetWindowsHookEx(WhKeyboardLl, _keyboardProc, module, 0);
                _mouseHook = SetWindowsHookEx(WhMouseLl, _mouseProc, module, 0);
                if (_keyboardHook == IntPtr.Zero || _mouseHook == IntPtr.Zero)
                {
                    var error = Marshal.GetLastWin32Error();
                    Dispose();
                    throw new Win32Exception(error);
                }
            }

            public event KeyEventHandler KeyDown;

            public event EventHandler<MouseEventExtArgs> MouseDownExt;

            public void Dispose()
            {
                if (_keyboardHook != IntPtr.Zero)
                {
                    UnhookWindowsHookEx(_keyboardHook);
                    _keyboardHook = IntPtr.Zero;
                }

                if (_mouseHook != IntPtr.Zero)
                {
                    UnhookWindowsHookEx(_mouseHook);
                    _mouseHook = IntPtr.Zero;
                }
            }

            private IntPtr OnKeyboard(int code, IntPtr wParam, IntPtr lParam)
            {
                if (code >= 0 && (wParam.ToInt32() == WmKeyDown || wParam.ToInt32() == WmSysKeyDown))
                {
                    var virtualKey = (Keys)Marshal.ReadInt32(lParam);
                    KeyDown?.Invoke(this, new KeyEventArgs(virtualKey | Control.ModifierKeys));
                }

                return CallNextHookEx(_keyboardHook, code, wParam, lParam);
            }

            private IntPtr OnMouse(int code, IntPtr wParam, IntPtr lParam)
            {
                if (code >= 0)
                {
                    MouseButtons button;
                    switch (wParam.ToInt32())
                    {
                        case WmLButtonDown: button = MouseButtons.Left; break;
                        case WmRButtonDown: button = MouseButtons.Right; break;
                        case WmMButtonDown: button = MouseButtons.Middle; break;
                        default: button = MouseButtons.None; break;
                    }

                    if (button != MouseButtons.None)
                    {
                        var x = Marshal.ReadInt32(lParam);
                        var y = Marshal.ReadInt32(lParam, 4);
                        MouseDownExt?.Invoke(this, new MouseEventExtArgs(button, 1, x, y, 0));
                    }
                }

                return CallNextHookEx(_mouseHook, code, wParam, lParam);
            }

            private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool UnhookWindowsHookEx(IntPtr hhk);

            [DllImport("user32.dll")]
            private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            private static extern IntPtr GetModuleHandle(string lpModuleName);
        }
    }
}
