/*
 * Connects a WPF window's native message stream to an IWindowMagnetismController. Subscribe looks
 * up the HwndSource for a handle and installs the hook of a new WindowMessageSubscription. That
 * hook decodes move, size, activation and destroy messages, plus four custom message ids taken
 * from IMagnetismConstants, into controller calls. The subscription reaches the shared constants
 * and windows API through its owner, and removes its hook either when disposed or by itself on
 * WM_DESTROY.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using GarlaTro.UI.WinAPI;
using BrariVan.Common;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class WindowMessageSubscriber : IWindowMessageSubscriber
    {
        private sealed class WindowMessageSubscription : IDisposable
        {
            private readonly HwndSource _windowSource;
            private readonly IWindowMagnetismController _controller;
            private readonly WindowMessageSubscriber _owner;

            public WindowMessageSubscription(HwndSource windowSource, IWindowMagnetismController controller, WindowMessageSubscriber owner)
            {
                _windowSource = windowSource;
                _controller = controller;
                _owner = owner;
            }

            private IWindowsApi Api
            {
                get { return _owner._api; }
            }

            private IMagnetismConstants Constants
            {
                get { return _owner._constants; }
            }

            #region IDisposable Members

            public void Dispose()
            {
                _windowSource.RemoveHook(ProcessMessage);
            }

            #endregion

            /// <summary>
            /// Runs for every message of the window; handled is never set and zero is always
            /// returned, so each message still gets its normal processing after the controller has
            /// seen it.
            /// </summary>
            public IntPtr ProcessMessage(IntPtr windowHandle, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
            {
                var winMsg = (WindowsMessage) msg;

                switch (winMsg)
                {
                    case WindowsMessage.WM_ENTERSIZEMOVE:
                        _controller.OnBeginMove();
                        break;
                    case WindowsMessage.WM_EXITSIZEMOVE:
                        _controller.OnEndMove();
                        break;
                    case WindowsMessage.WM_WINDOWPOSCHANGING:
                        OnPositionChanging(lparam);
                        break;
                    case WindowsMessage.WM_WINDOWPOSCHANGED:
                        OnPositionChanged(lparam);
                        break;
                    case WindowsMessage.WM_SIZE:
                        OnSizeChanged(wparam, lparam);
                        break;
                    case WindowsMessage.WM_ACTIVATE:
                        OnActivate(wparam);
                        break;
                    case WindowsMessage.WM_DESTROY:
                        OnDestroyed();
                        break;
                }

                // The custom message ids come from IMagnetismConstants and are checked after the
                // standard messages.
                if (winMsg == Constants.EnableResizeWindowsMessage)
                {
                    _controller.OnEnableResize();
                }
                else if (winMsg == Constants.DisableResizeWindowsMessage)
                {
                    _controller.OnDisableResize();
                }
                else if (winMsg == Constants.GroupWindowsMessage)
                {
                    OnGrouped(wparam, lparam);
                }
                else if (winMsg == Constants.UngroupWindowsMessage)
                {
                    _controller.OnUngrouped();
                }

                return IntPtr.Zero;
            }

            private static bool IsClientPositionUpdated(SizingPositioningFlags flags)
            {
                // A WINDOWPOS update counts only if neither SWP_STATECHANGED nor SWP_NOCLIENTMOVE
                // is set.
                return (flags & SizingPositioningFlags.SWP_STATECHANGED) == 0 &&
                       (flags & SizingPositioningFlags.SWP_NOCLIENTMOVE) == 0;
            }

            private void OnActivate(IntPtr wparam)
            {
                // The low word of wParam is the activation state: 0 means the window is being
                // deactivated, and any other value (activated, or activated by a click) activates
                // it.
                if ((wparam.ToInt64() & 0xFFFF) == 0)
                {
                    _controller.OnDeactivate();
                }
                else
                {
                    _controller.OnActivate();
                }
            }

            private void OnPositionChanging(IntPtr lparam)
            {
                // lParam points to the WINDOWPOS the system is about to apply; it is copied into a
                // managed struct first.
                var windowPosition = (WindowPos) Marshal.PtrToStructure(lparam, typeof (WindowPos));
                if (IsClientPositionUpdated(windowPosition.Flags))
                {
                    // Only proposals that actually move the window (SWP_NOMOVE clear) are offered
                    // to the controller.
                    if ((windowPosition.Flags & SizingPositioningFlags.SWP_NOMOVE) == 0)
                    {
                        if (_controller.OnPositionChanging(ref windowPosition))
                        {
                            // Writing the adjusted struct back into the system's buffer makes the
                            // window land on the snapped position.
                            Marshal.StructureToPtr(windowPosition, lparam, true);
                        }
                    }
                }
            }

            private void OnPositionChanged(IntPtr lparam)
            {
                var windowPosition = (WindowPos) Marshal.PtrToStructure(lparam, typeof (WindowPos));
                if (IsClientPositionUpdated(windowPosition.Flags))
                {
                    _controller.OnPositionChanged();
                }
            }

            private void OnSizeChanged(IntPtr wparam, IntPtr lparam)
            {
                var resizeFlags = (WindowSizeFlags) (int) wparam;
                // WM_SIZE packs the client width in the low word and the height in the high word
                // of lParam; e.g. 0x02580320 gives width 0x320 = 800 and height 0x258 = 600.
                var size = new System.Drawing.Size(unchecked((short) (long) lparam), unchecked((short) ((long) lparam >> 16)));
                // Only the maximized, minimized and restored kinds are acted on; other WM_SIZE
                // kinds are ignored.
                switch (resizeFlags)
                {
                    case WindowSizeFlags.SIZE_MAXIMIZED:
                        _controller.OnMaximized();
                        break;
                    case WindowSizeFlags.SIZE_MINIMIZED:
                        _controller.OnMinimized();
                        break;
                    case WindowSizeFlags.SIZE_RESTORED:
                        _controller.OnResized(size);
                        break;
                }
            }

            private void OnGrouped(IntPtr wparam, IntPtr lparam)
            {
                // Both message parameters go to Api.DuplicateHandle. The using block disposes the
                // resulting handle whether or not it is valid, and an invalid one produces no
                // OnGrouped call.
                using (var handle = Api.DuplicateHandle(wparam.ToInt32(), lparam))
                {
                    if (!handle.IsInvalid)
                    {
                        // The group id is read from the memory-mapped file behind the handle.
                        Guid groupId = Api.ReadFromMemoryMappedFile<Guid>(handle.DangerousGetHandle());
                        _controller.OnGrouped(groupId);
                    }
                }
            }

            private void OnDestroyed()
            {
                _controller.OnDestroyed();
                // After the controller is told, the hook is removed from inside its own callback,
                // so no later message of this window reaches the controller.
                Dispose();
            }
        }

        private readonly IMagnetismConstants _constants;
        private readonly IWindowsApi _api;

        public WindowMessageSubscriber(IMagnetismConstants constants, IWindowsApi api)
        {
            Guard.ArgumentIsNotNull(api, "api");
            Guard.ArgumentIsNotNull(constants, "constants");
            _constants = constants;
            _api = api;
        }

        #region IWindowMessageSubscriber Members

        /// <summary>
        /// Each call adds a separate hook; the returned subscription must be disposed, or the
        /// window destroyed, to remove it.
        /// </summary>
        public IDisposable Subscribe(IntPtr windowHandle, IWindowMagnetismController controller)
        {
            Guard.ArgumentIsNotNull(controller, "controller");
            Guard.ArgumentIsNotEqualTo(windowHandle, IntPtr.Zero, "windowHandle");

            // HwndSource.FromHwnd finds only windows that have an HwndSource in this process, so
            // other handles fail the guard below.
            HwndSource windowSource = HwndSource.FromHwnd(windowHandle);
            Guard.ArgumentSatisfies(windowSource != null, "windowHandle");

            var subscription = new WindowMessageSubscription(windowSource, controller, this);
            windowSource.AddHook(subscription.ProcessMessage);

            return subscription;
        }

        #endregion
    }
}
