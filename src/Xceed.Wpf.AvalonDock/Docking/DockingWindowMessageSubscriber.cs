/*
 * Hooks a window's Win32 message procedure through its HwndSource and forwards the move, size,
 * activation and mouse-release messages to an observer. Subscribe returns a subscription whose
 * Dispose removes the hook, and the hook also removes itself on WM_DESTROY. Each message is left
 * unhandled and the hook returns zero, so other hooks and default processing still see it.
 */
namespace Xceed.Wpf.AvalonDock.Docking
{
    using System;
    using System.Windows;
    using System.Windows.Interop;

    using BrariVan.Common;
    using BrariVan.Controls;

    using GarlaTro.UI.Windows;
    using GarlaTro.UI.WinAPI;

    using Xceed.Wpf.AvalonDock.Controls;

    using IWindow = GarlaTro.UI.Windows.IWindow;

    internal sealed class DockingWindowMessageSubscriber : IDockingWindowMessageSubscriber
    {
        public IDisposable Subscribe(IWindow window, IDockingWindowMessageObserver dockingWindowMessageObserver)
        {
            Guard.ArgumentIsNotNull(dockingWindowMessageObserver, nameof(dockingWindowMessageObserver));

            // HwndSource.FromHwnd gives null for a handle that has no HwndSource, and the guard
            // then fails. A null window throws earlier, when its Handle is read.
            var windowHandle = HwndSource.FromHwnd(window.Handle);
            Guard.IsNotNull(windowHandle);

            return new WindowMessageSubscription(window, windowHandle, dockingWindowMessageObserver);
        }

        private sealed class WindowMessageSubscription : IDisposable
        {
            private readonly IWindow _windowElement;
            private readonly HwndSource _hwndSource;
            private readonly IDockingWindowMessageObserver _dockingWindowMessageObserver;

            public WindowMessageSubscription(IWindow windowElement, HwndSource hwndSource, IDockingWindowMessageObserver dockingWindowMessageObserver)
            {
                this._windowElement = windowElement;
                this._hwndSource = hwndSource;
                this._dockingWindowMessageObserver = dockingWindowMessageObserver;
                // Each subscription adds its own hook, so subscribing twice forwards every message
                // twice.
                hwndSource.AddHook(this.ProcessWindowMessage);
            }

            public void Dispose()
            {
                this._hwndSource.RemoveHook(this.ProcessWindowMessage);
            }

            private IntPtr ProcessWindowMessage(IntPtr windowHandle, int msg, IntPtr wideParam, IntPtr lparam, ref bool handled)
            {
                var windowsMessage = (WindowsMessage)msg;
                switch (windowsMessage)
                {
                    case WindowsMessage.WM_DESTROY:
                    {
                        // Removes the hook when the window is destroyed, so the caller's later
                        // Dispose is not needed to stop forwarding.
                        this.Dispose();
                        break;
                    }

                    case WindowsMessage.WM_EXITSIZEMOVE:
                    {
                        // The rectangle uses the window's own Left/Top/Width/Height values without
                        // any DPI conversion.
                        var screenWindowRect = new Rect(this._windowElement.Left, this._windowElement.Top, this._windowElement.Width, this._windowElement.Height);

                        var mouseScreenPos = Win32Helper.GetMousePosition();
                        this._dockingWindowMessageObserver.OnExitSizeMove(mouseScreenPos, screenWindowRect);
                        break;
                    }

                    case WindowsMessage.WM_LBUTTONUP:
                    {
                        // if size/move ended, abort any possible drag actions
                        this._dockingWindowMessageObserver.OnAbortSizeMove();
                        break;
                    }

                    case WindowsMessage.WM_ACTIVATE:
                    {
                        // Despite its name, deviceWindowRect holds the unconverted bounds. The
                        // observer receives the mouse position, the bounds converted to device
                        // pixels corner by corner, and the unconverted bounds.
                        var deviceWindowRect = new Rect(this._windowElement.Left, this._windowElement.Top, this._windowElement.Width, this._windowElement.Height);

                        Point mouseScreenPosPixels = Win32Helper.GetMousePosition();
                        this._dockingWindowMessageObserver.OnWindowActivated(
                            mouseScreenPosPixels,
                            new Rect(
                                this._hwndSource.TransformToDeviceDPI(deviceWindowRect.TopLeft),
                                this._hwndSource.TransformToDeviceDPI(deviceWindowRect.BottomRight)),
                            deviceWindowRect);
                        break;
                    }

                    case WindowsMessage.WM_SYSCOMMAND:
                    {
                        // Win32 uses the low four bits of a WM_SYSCOMMAND wParam internally, so
                        // they are masked off before comparing with SC_SIZE (0xF000). Only a
                        // resize command triggers OnEnterSize.
                        if ((wideParam.ToInt32() & 0xFFF0) == 0xF000)
                        {
                            this._dockingWindowMessageObserver.OnEnterSize();
                        }

                        break;
                    }

                    case WindowsMessage.WM_MOVING:
                    {
                        // WM_MOVING arrives repeatedly while the window is being moved, and each
                        // one forwards the current mouse position.
                        Point mouseScreenPos = Win32Helper.GetMousePosition();
                        this._dockingWindowMessageObserver.OnWindowDragging(mouseScreenPos);
                        break;
                    }
                }

                return IntPtr.Zero;
            }
        }
    }
}
