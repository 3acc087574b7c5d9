/*
 * Wraps another IWindowsApi and converts coordinates at the boundary, so callers work in the units
 * produced by ConvertToDpi while the wrapped api receives ConvertFromDpi results. Geometry sent to
 * windows (positions, locations, sizes, rectangles, placements) is converted before forwarding.
 * Geometry read back (window rectangle, placement, mouse position) is converted after. The wrapped
 * api does the arithmetic of every conversion; this class only picks the direction. Every other
 * member, including messaging, key state, window longs and handles, passes through unchanged.
 */
namespace GarlaTro.UI.WinAPI
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using BrariVan.Common;
    using GarlaTro.UI.Internal;
    using BAWinAPI = GarlaTro.UI.WinAPI.WindowsApi;

    public sealed class DpiDependWindowsApi : IWindowsApi
    {


        /// <summary>
        /// The constructor is private, so code outside the class reaches the wrapper only through
        /// this field; it wraps WindowsApi.Default, referenced through the BAWinAPI alias.
        /// </summary>
        public static readonly DpiDependWindowsApi Default = new DpiDependWindowsApi(BAWinAPI.Default);

        private DpiDependWindowsApi(IWindowsApi api)
        {
            // The api is checked with Guard before it is stored, because every member below
            // dereferences _api without a further check.
            Guard.ArgumentIsNotNull(api, "api");
            _api = api;
        }
        /// <summary>
        /// Performs every call and every unit conversion; this class only decides which direction
        /// to convert and when.
        /// </summary>
        private readonly IWindowsApi _api;
        public int ProcessId { get { return _api.ProcessId; } }
        public bool ShowWindow(IntPtr windowHandle, WindowShowOption option)
        {
            return _api.ShowWindow(windowHandle, option);
        }
        public RECT GetWindowRect(IntPtr windowHandle)
        {
            // The rectangle from the wrapped api goes through ConvertToDpi, so it comes back in
            // the same units callers give to SetWindowsPosition.
            var result = _api.GetWindowRect(windowHandle);
            return ConvertToDpi(result);
        }
        public void SetWindowsPosition(WindowPositionDescriptor position)
        {
            // Converted before forwarding, since the wrapped api is given ConvertFromDpi units.
            var localPosition = ConvertFromDpi(position);
            _api.SetWindowsPosition(localPosition);
        }
        /// <summary>
        /// Copies Handle, HandleInsertAfter and Flags as they are and replaces only Rectangle with
        /// its ConvertFromDpi result; nothing is written to the descriptor passed in.
        /// </summary>
        private WindowPositionDescriptor ConvertFromDpi(WindowPositionDescriptor position)
        {
            return new WindowPositionDescriptor(position.Handle,
                position.HandleInsertAfter,
                ConvertFromDpi(position.Rectangle),
                position.Flags);
        }
        public void SetWindowsPosition(IList<WindowPositionDescriptor> positions)
        {
            // The list is checked with Guard before positions.Count is read; an empty list still
            // reaches the wrapped api, as an empty array.
            Guard.ArgumentIsNotNull(positions, "positions");
            // Converted copies go into a new array at the same indices, so the wrapped api sees
            // the descriptors in the caller's order and the caller's list stays unchanged.
            var localPositions = new WindowPositionDescriptor[positions.Count];
            for (int i = 0; i < positions.Count; i++)
            {
                localPositions[i] = ConvertFromDpi(positions[i]);
            }
            _api.SetWindowsPosition(localPositions);
        }
        public void SetWindowLocation(IntPtr handle, int left, int top)
        {
            // Both coordinates are converted together as one POINT; for example, if the wrapped
            // conversion scaled by 1.5, a logical (100, 40) would be forwarded as (150, 60).
            var point = ConvertFromDpi(new POINT(left, top));
            _api.SetWindowLocation(handle, point.X, point.Y);
        }

        public void SetWindowSize(IntPtr handle, Size size)
        {
            // Size here, and Rect in SetWindowRect, are converted with _api.ConvertFromDpi
            // directly; this class's own overloads forward to the same calls, so the result is
            // identical.
            var device = _api.ConvertFromDpi(size);
            _api.SetWindowSize(handle, device);
        }

        public void SetWindowRect(IntPtr handle, Rect rect)
        {
            var device = _api.ConvertFromDpi(rect);
            _api.SetWindowRect(handle, device);
        }
        public IEnumerable<IntPtr> GetChildWindows(IntPtr parentWindowPtr)
        {
            return _api.GetChildWindows(parentWindowPtr);
        }
        public IntPtr GetParent(IntPtr handle)
        {
            return _api.GetParent(handle);
        }
        public VirtualKeyState GetKeyState(VirtualKeys key)
        {
            return _api.GetKeyState(key);
        }
        public VirtualKeyState GetAsyncKeyState(VirtualKeys key)
        {
            return _api.GetAsyncKeyState(key);
        }
        public IntPtr GetFocus()
        {
            return _api.GetFocus();
        }
        public bool IsWindowVisible(IntPtr handle)
        {
            return _api.IsWindowVisible(handle);
        }
        public bool BringToFront(IntPtr windowHandle)
        {
            return _api.BringToFront(windowHandle);
        }
        public bool ShowInactive(IntPtr windowHandle)
        {
            return _api.ShowInactive(windowHandle);
        }
        public bool InvalidateArea(IntPtr windowHandle)
        {
            return _api.InvalidateArea(windowHandle);
        }
        public int GetSystemParametersInfo(int uAction, int uParam, out int lpvParam, int fuWinIni)
        {
            return _api.GetSystemParametersInfo(uAction, uParam, out lpvParam, fuWinIni);
        }
        public int SetSystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni)
        {
            return _api.SetSystemParametersInfo(uAction, uParam, lpvParam, fuWinIni);
        }
        public IEnumerable<IntPtr> EnumCurrentThreadWindowsTopToBottom()
        {
            return _api.EnumCurrentThreadWindowsTopToBottom();
        }
        public IntPtr SendMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam)
        {
            return _api.SendMessage(windowHandle, message, wparam, lparam);
        }
        public void SendMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam, IntPtr data, Action callback)
        {
            _api.SendMessage(windowHandle, message, wparam, lparam, data, callback);
        }
        public void SendMessage(IEnumerable<IntPtr> handles, WindowsMessage message, IntPtr wparam, IntPtr lparam, IntPtr data, Action callback)
        {
            _api.SendMessage(handles, message, wparam, lparam, data, callback);
        }
        public bool PostMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam)
        {
            return _api.PostMessage(windowHandle, message, wparam, lparam);
        }
        /// <summary>
        /// These overloads add no scaling of their own: each returns the wrapped api's result as
        /// is.
        /// </summary>
        public Point ConvertFromDpi(Point point)
        {
            return _api.ConvertFromDpi(point);
        }
        public Point ConvertToDpi(Point point)
        {
            return _api.ConvertToDpi(point);
        }
        public Rect ConvertFromDpi(Rect rectangle)
        {
            return _api.ConvertFromDpi(rectangle);
        }
        public Rect ConvertToDpi(Rect rectangle)
        {
            return _api.ConvertToDpi(rectangle);
        }
        public Size ConvertFromDpi(Size size)
        {
            return _api.ConvertFromDpi(size);
        }
        public LogicalWindowPlacement GetWindowPlacement(IntPtr windowHandle)
        {
            // The placement read from the wrapped api is rebuilt with Flags and ShowCmd copied,
            // and the minimized, maximized and restored positions each passed through
            // ConvertToDpi.
            var nativeValue = _api.GetWindowPlacement(windowHandle);
            return new LogicalWindowPlacement()
            {
                Flags = nativeValue.Flags,
                ShowCmd = nativeValue.ShowCmd,
                MinPosition = _api.ConvertToDpi(nativeValue.MinPosition),
                MaxPosition = _api.ConvertToDpi(nativeValue.MaxPosition),
                NormalPosition = _api.ConvertToDpi(nativeValue.NormalPosition)
            };
        }
        public bool SetWindowPlacement(IntPtr windowHandle, LogicalWindowPlacement placement)
        {
            // Mirrors GetWindowPlacement: the three positions go through ConvertFromDpi. The
            // LogicalWindowPlacement handed to the wrapped api therefore carries already-converted
            // values, not the caller's units.
            var nativeData = new LogicalWindowPlacement()
            {
                Flags = placement.Flags,
                ShowCmd = placement.ShowCmd,
                MinPosition = _api.ConvertFromDpi(placement.MinPosition),
                MaxPosition = _api.ConvertFromDpi(placement.MaxPosition),
                NormalPosition = _api.ConvertFromDpi(placement.NormalPosition)
            };
            return _api.SetWindowPlacement(windowHandle, nativeData);
        }

        public int[] GetZOrder(params IntPtr[] hwnds)
        {
            return _api.GetZOrder(hwnds);
        }

        public WindowsMessage RegisterWindowMessage(string identifier)
        {
            return _api.RegisterWindowMessage(identifier);
        }

        public System.Runtime.InteropServices.SafeHandle DuplicateHandle(int sourceProcessId, IntPtr sourceHandle)
        {
            return _api.DuplicateHandle(sourceProcessId, sourceHandle);
        }

        public T ReadFromMemoryMappedFile<T>(IntPtr memoryMappedFileHandle) where T : struct
        {
            return _api.ReadFromMemoryMappedFile<T>(memoryMappedFileHandle);
        }

        public void FlashWindow(IntPtr windowHandle, uint flashCount, FlashWindowOptions? flashOptions = null, uint timeout = uint.MaxValue)
        {
            _api.FlashWindow(windowHandle, flashCount, flashOptions, timeout);
        }

        public void EnableWindow(IntPtr windowHandle, bool isEnabled)
        {
            _api.EnableWindow(windowHandle, isEnabled);
        }
        public POINT GetMousePosition()
        {
            // The mouse position from the wrapped api is converted with this class's POINT
            // overload of ConvertToDpi, which forwards back to the wrapped api.
            var native = _api.GetMousePosition();
            return ConvertToDpi(native);
        }

        public IntPtr SetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex, IntPtr paramValue)
        {
            return _api.SetWindowLongPtr(windowHandle, paramIndex, paramValue);
        }

        public IntPtr GetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex)
        {
            return _api.GetWindowLongPtr(windowHandle, paramIndex);
        }

        public void SetOwner(IntPtr ownedWindow, IntPtr owningWindow)
        {
            _api.SetOwner(ownedWindow, owningWindow);
        }

        public IntPtr GetOwner(IntPtr ownedWindow)
        {
            return _api.GetOwner(ownedWindow);
        }

        public DeviceTransform GetDeviceTransform(IntPtr handle)
        {
            // The matrices are returned unconverted, exactly as the wrapped api reports them for
            // the handle.
            return _api.GetDeviceTransform(handle);
        }

        public bool IsWindowMinimized(IntPtr handle)
        {
            return _api.IsWindowMinimized(handle);
        }

        public SafeHandle CaptureWindowScreenshot(IntPtr windowHandle)
        {
            return _api.CaptureWindowScreenshot(windowHandle);
        }

        #region Conversions from DPI
        /// <summary>
        /// The integer POINT and RECT overloads also forward directly; GetWindowRect,
        /// SetWindowLocation and GetMousePosition above rely on them.
        /// </summary>
        public POINT ConvertFromDpi(POINT point)
        {
            return _api.ConvertFromDpi(point);
        }

        public POINT ConvertToDpi(POINT point)
        {
            return _api.ConvertToDpi(point);
        }

        public RECT ConvertFromDpi(RECT rectangle)
        {
            return _api.ConvertFromDpi(rectangle);
        }
        public RECT ConvertToDpi(RECT rectangle)
        {
            return _api.ConvertToDpi(rectangle);
        }
        #endregion
    }
}
