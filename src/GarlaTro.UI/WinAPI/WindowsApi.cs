/*
 * Wraps Win32 window, message, handle, GDI and keyboard calls behind IWindowsApi, working in
 * physical pixels and turning native failures into Win32Exception where the call reports one.
 * Default is the only instance, because the constructor is private. Every ConvertFromDpi and
 * ConvertToDpi overload shares one system scale, read lazily from the screen DC.
 * GetDeviceTransform instead reads a fresh scale per window. Native handles created for callers, a
 * duplicated handle or a captured bitmap, come back inside SafeHandle objects that close them.
 */
namespace GarlaTro.UI.WinAPI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using Microsoft.Win32.SafeHandles;
    using GarlaTro.UI.Internal;

    /// <summary>
    /// The Win32 window functions in physical pixels; <see cref="DpiDependWindowsApi"/> wraps it
    /// for logical units. Conversions use the system DPI (96 is 100%).
    /// </summary>
    public sealed class WindowsApi : IWindowsApi
    {
        /// <summary>
        /// Divisor for GetDeviceCaps pixel densities: 144 dots per inch gives 144 / 96 = 1.5, a
        /// 150% scale.
        /// </summary>
        private const double DefaultDpi = 96.0;

        /// <summary>
        /// Created at type initialization with the id of the running process; ProcessId only
        /// reports it back.
        /// </summary>
        public static readonly WindowsApi Default = new WindowsApi(Process.GetCurrentProcess().Id);

        /// <summary>
        /// Read from the screen DC the first time a conversion needs it, then fixed for this
        /// instance, so a system DPI change made afterwards is not seen by the conversions.
        /// </summary>
        private readonly Lazy<Vector> _scale = new Lazy<Vector>(GetSystemScale);

        private WindowsApi(int processId)
        {
            ProcessId = processId;
        }

        public int ProcessId { get; }

        public bool ShowWindow(IntPtr windowHandle, WindowShowOption option)
        {
            return NativeMethods.ShowWindow(windowHandle, option);
        }

        public RECT GetWindowRect(IntPtr windowHandle)
        {
            if (!NativeMethods.GetWindowRect(windowHandle, out RECT rect))
            {
                throw new Win32Exception();
            }
            return rect;
        }

        public void SetWindowsPosition(WindowPositionDescriptor position)
        {
            SetWindowPos(position.Handle, position.HandleInsertAfter, position.Rectangle, position.Flags);
        }

        public void SetWindowsPosition(IList<WindowPositionDescriptor> positions)
        {
            // One deferred batch, so all windows move together in a single repaint.
            IntPtr info = NativeMethods.BeginDeferWindowPos(positions.Count);
            foreach (var position in positions)
            {
                var rect = position.Rectangle;
                // DeferWindowPos can hand back a different handle as the batch grows, so info is
                // replaced on every pass; a zero return means the batch failed.
                info = NativeMethods.DeferWindowPos(info, position.Handle, position.HandleInsertAfter, rect.Left, rect.Top, rect.Width, rect.Height, position.Flags);
                if (info == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
            }
            // No window moves until this call applies the whole batch at once; an empty list
            // begins and ends a batch with nothing in it.
            if (!NativeMethods.EndDeferWindowPos(info))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Right and bottom repeat left and top only to fill the RECT; NoSize makes SetWindowPos
        /// ignore the size, and NoZorder with NoActivate keep stacking and focus unchanged.
        /// </summary>
        public void SetWindowLocation(IntPtr handle, int left, int top)
        {
            SetWindowPos(handle, IntPtr.Zero, new RECT(left, top, left, top),
                SizingPositioningFlags.NoSize | SizingPositioningFlags.NoZorder | SizingPositioningFlags.NoActivate);
        }

        public IntPtr SendMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam)
        {
            return NativeMethods.SendMessage(windowHandle, message, wparam, lparam);
        }

        public void SendMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam, IntPtr data, Action callback)
        {
            SendMessage(new[] { windowHandle }, message, wparam, lparam, data, callback);
        }

        public void SendMessage(IEnumerable<IntPtr> handles, WindowsMessage message, IntPtr wparam, IntPtr lparam, IntPtr data, Action callback)
        {
            // Materialized on the calling thread, so a lazy sequence is enumerated before the task
            // starts and later changes to its source cannot affect the sends.
            var targets = handles.ToArray();
            // The sends run one after another on a thread-pool thread, so this method returns
            // before any window has handled the message, and each send's result is discarded.
            Task.Run(() =>
            {
                foreach (var handle in targets)
                {
                    NativeMethods.SendMessage(handle, message, wparam, lparam);
                }
                // Runs on the pool thread only after every send has returned, so a callback that
                // touches UI objects must marshal back to their thread itself.
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The same identifier yields the same message number in every process of the session,
        /// which lets separate processes agree on a message; zero means registration failed.
        /// </summary>
        public WindowsMessage RegisterWindowMessage(string identifier)
        {
            uint message = NativeMethods.RegisterWindowMessage(identifier);
            if (message == 0)
            {
                throw new Win32Exception();
            }
            return (WindowsMessage)message;
        }

        /// <summary>
        /// Opens the source process with only the right to duplicate its handles, then copies
        /// sourceHandle into this process with the same access and no inheritance.
        /// </summary>
        public SafeHandle DuplicateHandle(int sourceProcessId, IntPtr sourceHandle)
        {
            IntPtr sourceProcess = NativeMethods.OpenProcess(NativeMethods.PROCESS_DUP_HANDLE, false, sourceProcessId);
            if (sourceProcess == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            try
            {
                if (!NativeMethods.DuplicateHandle(sourceProcess, sourceHandle, NativeMethods.GetCurrentProcess(), out IntPtr target, 0, false, DuplicateOptions.SAME_ACCESS))
                {
                    throw new Win32Exception();
                }
                return new SafeWaitHandle(target, true);
            }
            finally
            {
                // Runs on success and failure alike, so the source process handle is never left
                // open; the duplicate stays valid after it closes.
                NativeMethods.CloseHandle(sourceProcess);
            }
        }

        /// <summary>
        /// Maps exactly Marshal.SizeOf&lt;T&gt;() bytes from offset zero, so T must match the
        /// layout at the start of the mapping.
        /// </summary>
        public T ReadFromMemoryMappedFile<T>(IntPtr memoryMappedFileHandle) where T : struct
        {
            IntPtr view = NativeMethods.MapViewOfFile(memoryMappedFileHandle, FileMapAccess.FileMapRead, 0, 0, new UIntPtr((uint)Marshal.SizeOf<T>()));
            if (view == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            try
            {
                // PtrToStructure copies the bytes into a new managed value, so the result stays
                // valid after the view is unmapped below.
                return Marshal.PtrToStructure<T>(view);
            }
            finally
            {
                NativeMethods.UnmapViewOfFile(view);
            }
        }

        /// <summary>
        /// A null option falls back to FlashAll, flashing caption and taskbar button; Size must
        /// hold the struct's byte size for the native call to accept it.
        /// </summary>
        public void FlashWindow(IntPtr windowHandle, uint flashCount, FlashWindowOptions? flashOptions = null, uint timeout = 0)
        {
            var info = new FlashWindowInfo
            {
                Size = (uint)Marshal.SizeOf<FlashWindowInfo>(),
                Hwnd = windowHandle,
                Flags = flashOptions ?? FlashWindowOptions.FlashAll,
                FlashCount = flashCount,
                Timeout = timeout
            };
            NativeMethods.FlashWindowEx(ref info);
        }

        public void EnableWindow(IntPtr windowHandle, bool isEnabled)
        {
            NativeMethods.EnableWindow(windowHandle, isEnabled);
        }

        public POINT GetMousePosition()
        {
            if (!NativeMethods.GetCursorPos(out POINT point))
            {
                throw new Win32Exception();
            }
            return point;
        }

        /// <summary>
        /// Only GWL_EXSTYLE passes the guard; any other index throws InvalidOperationException
        /// before the window is touched.
        /// </summary>
        public IntPtr GetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex)
        {
            EnsureExtendedStyle(paramIndex);
            // IntPtr.Size picks the entry point: the pointer-sized call in a 64-bit process,
            // otherwise the 32-bit call widened to IntPtr.
            return IntPtr.Size == 8
                ? NativeMethods.GetWindowLongPtr64(windowHandle, (int)paramIndex)
                : new IntPtr(NativeMethods.GetWindowLong32(windowHandle, (int)paramIndex));
        }

        public IntPtr SetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex, IntPtr paramValue)
        {
            EnsureExtendedStyle(paramIndex);
            return SetWindowLong(windowHandle, (int)paramIndex, paramValue);
        }

        /// <summary>
        /// Writes the owner slot through the private SetWindowLong, so the extended-style guard of
        /// SetWindowLongPtr does not apply here.
        /// </summary>
        public void SetOwner(IntPtr ownedWindow, IntPtr owningWindow)
        {
            SetWindowLong(ownedWindow, NativeMethods.GWL_HWNDPARENT, owningWindow);
        }

        public IntPtr GetOwner(IntPtr ownedWindow)
        {
            return NativeMethods.GetWindow(ownedWindow, NativeMethods.GW_OWNER);
        }

        /// <summary>
        /// Reads the scale from this window's DC on every call instead of using the cached system
        /// scale.
        /// </summary>
        public DeviceTransform GetDeviceTransform(IntPtr handle)
        {
            Vector scale = GetScale(handle);
            var toDevice = new System.Windows.Media.Matrix(scale.X, 0, 0, scale.Y, 0, 0);
            // Inverse of toDevice: at 120 DPI the scale is 1.25, so this matrix scales by 0.8 and
            // a device length of 100 maps back to 80.
            var fromDevice = new System.Windows.Media.Matrix(1 / scale.X, 0, 0, 1 / scale.Y, 0, 0);
            return new DeviceTransform(toDevice, fromDevice);
        }

        public bool IsWindowMinimized(IntPtr handle)
        {
            return NativeMethods.IsIconic(handle);
        }

        public SafeHandle CaptureWindowScreenshot(IntPtr windowHandle)
        {
            RECT rect = GetWindowRect(windowHandle);
            IntPtr windowDc = NativeMethods.GetWindowDC(windowHandle);
            IntPtr memoryDc = NativeMethods.CreateCompatibleDC(windowDc);
            IntPtr bitmap = NativeMethods.CreateCompatibleBitmap(windowDc, rect.Width, rect.Height);
            // The memory DC's original object is kept so it can be selected back before the DC is
            // deleted, letting the bitmap outlive the DC.
            IntPtr previous = NativeMethods.SelectObject(memoryDc, bitmap);
            try
            {
                NativeMethods.BitBlt(memoryDc, 0, 0, rect.Width, rect.Height, windowDc, 0, 0, NativeMethods.SRCCOPY);
            }
            finally
            {
                // On every path the original object is restored first, then the memory DC is
                // deleted and the window DC released; the bitmap is not freed here but handed to
                // the caller.
                NativeMethods.SelectObject(memoryDc, previous);
                NativeMethods.DeleteDC(memoryDc);
                NativeMethods.ReleaseDC(windowHandle, windowDc);
            }
            return new BitmapHandle(bitmap);
        }

        /// <summary>
        /// Logical to device pixels: at scale 1.5, (10, 21) becomes (15, 31.5), and Math.Round's
        /// default to-even rounding turns 31.5 into 32.
        /// </summary>
        public POINT ConvertFromDpi(POINT point)
        {
            Vector scale = _scale.Value;
            return new POINT((int)Math.Round(point.X * scale.X), (int)Math.Round(point.Y * scale.Y));
        }

        /// <summary>
        /// Device to logical pixels: at scale 1.5, (15, 31) becomes (10, 20.67), which rounds to
        /// (10, 21).
        /// </summary>
        public POINT ConvertToDpi(POINT point)
        {
            Vector scale = _scale.Value;
            return new POINT((int)Math.Round(point.X / scale.X), (int)Math.Round(point.Y / scale.Y));
        }

        /// <summary>
        /// Corners are rounded separately, so the size follows from rounded corners: at 1.5, left 1
        /// and right 4 become 2 and 6, a width of 4 rather than 4.5.
        /// </summary>
        public RECT ConvertFromDpi(RECT rectangle)
        {
            POINT topLeft = ConvertFromDpi(new POINT(rectangle.Left, rectangle.Top));
            POINT bottomRight = ConvertFromDpi(new POINT(rectangle.Right, rectangle.Bottom));
            return new RECT(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }

        public RECT ConvertToDpi(RECT rectangle)
        {
            POINT topLeft = ConvertToDpi(new POINT(rectangle.Left, rectangle.Top));
            POINT bottomRight = ConvertToDpi(new POINT(rectangle.Right, rectangle.Bottom));
            return new RECT(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }

        public bool PostMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam)
        {
            return NativeMethods.PostMessage(windowHandle, message, wparam, lparam);
        }

        public Point ConvertFromDpi(Point point)
        {
            Vector scale = _scale.Value;
            return new Point(point.X * scale.X, point.Y * scale.Y);
        }

        public Point ConvertToDpi(Point point)
        {
            Vector scale = _scale.Value;
            return new Point(point.X / scale.X, point.Y / scale.Y);
        }

        public Rect ConvertFromDpi(Rect rectangle)
        {
            return new Rect(ConvertFromDpi(rectangle.TopLeft), ConvertFromDpi(rectangle.BottomRight));
        }

        public Rect ConvertToDpi(Rect rectangle)
        {
            return new Rect(ConvertToDpi(rectangle.TopLeft), ConvertToDpi(rectangle.BottomRight));
        }

        public Size ConvertFromDpi(Size size)
        {
            Vector scale = _scale.Value;
            return new Size(size.Width * scale.X, size.Height * scale.Y);
        }

        public LogicalWindowPlacement GetWindowPlacement(IntPtr windowHandle)
        {
            var native = new NativeWindowPlacement { Length = Marshal.SizeOf<NativeWindowPlacement>() };
            if (!NativeMethods.GetWindowPlacement(windowHandle, ref native))
            {
                throw new Win32Exception();
            }
            // The native values are copied without DPI scaling.
            var normal = native.NormalPosition;
            return new LogicalWindowPlacement
            {
                Flags = native.Flags,
                ShowCmd = native.ShowCmd,
                MinPosition = new Point(native.MinPosition.X, native.MinPosition.Y),
                MaxPosition = new Point(native.MaxPosition.X, native.MaxPosition.Y),
                NormalPosition = new Rect(normal.Left, normal.Top, normal.Width, normal.Height)
            };
        }

        /// <summary>
        /// Each double is cast to int, which truncates toward zero, so 10.9 becomes 10 and -0.5
        /// becomes 0; the native result is returned instead of thrown.
        /// </summary>
        public bool SetWindowPlacement(IntPtr windowHandle, LogicalWindowPlacement placement)
        {
            var normal = placement.NormalPosition;
            var native = new NativeWindowPlacement
            {
                Length = Marshal.SizeOf<NativeWindowPlacement>(),
                Flags = placement.Flags,
                ShowCmd = placement.ShowCmd,
                MinPosition = new POINT((int)placement.MinPosition.X, (int)placement.MinPosition.Y),
                MaxPosition = new POINT((int)placement.MaxPosition.X, (int)placement.MaxPosition.Y),
                NormalPosition = new RECT((int)normal.Left, (int)normal.Top, (int)normal.Right, (int)normal.Bottom)
            };
            return NativeMethods.SetWindowPlacement(windowHandle, ref native);
        }

        /// <summary>
        /// Walks GW_HWNDPREV from each window to the top of its sibling chain, one call per window
        /// above it; entries compare only between windows at the same level, and order[i] matches
        /// hwnds[i].
        /// </summary>
        public int[] GetZOrder(params IntPtr[] hwnds)
        {
            // A window's index is the number of windows above it.
            var order = new int[hwnds.Length];
            for (int i = 0; i < hwnds.Length; i++)
            {
                int index = 0;
                for (IntPtr above = NativeMethods.GetWindow(hwnds[i], NativeMethods.GW_HWNDPREV); above != IntPtr.Zero; above = NativeMethods.GetWindow(above, NativeMethods.GW_HWNDPREV))
                {
                    index++;
                }
                order[i] = index;
            }
            return order;
        }

        public void SetWindowSize(IntPtr handle, Size size)
        {
            SetWindowPos(handle, IntPtr.Zero, new RECT(0, 0, (int)size.Width, (int)size.Height),
                SizingPositioningFlags.NoMove | SizingPositioningFlags.NoZorder | SizingPositioningFlags.NoActivate);
        }

        /// <summary>
        /// Corners are truncated separately, so Left 0.6 and Right 10.4 become 0 and 10.
        /// </summary>
        public void SetWindowRect(IntPtr handle, Rect rect)
        {
            SetWindowPos(handle, IntPtr.Zero, new RECT((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom),
                SizingPositioningFlags.NoZorder | SizingPositioningFlags.NoActivate);
        }

        /// <summary>
        /// EnumChildWindows also visits children of children, so the list holds every descendant;
        /// the callback returning true keeps the enumeration going to the end.
        /// </summary>
        public IEnumerable<IntPtr> GetChildWindows(IntPtr parentWindowPtr)
        {
            var children = new List<IntPtr>();
            NativeMethods.EnumChildWindows(parentWindowPtr, (hwnd, lParam) => { children.Add(hwnd); return true; }, IntPtr.Zero);
            return children;
        }

        public IntPtr GetParent(IntPtr handle)
        {
            return NativeMethods.GetParent(handle);
        }

        public VirtualKeyState GetKeyState(VirtualKeys key)
        {
            // GetKeyState reflects the key as the calling thread's message queue last saw it,
            // while GetAsyncKeyState below reads the physical state at the moment of the call.
            return new VirtualKeyState(NativeMethods.GetKeyState(key));
        }

        public VirtualKeyState GetAsyncKeyState(VirtualKeys key)
        {
            return new VirtualKeyState(NativeMethods.GetAsyncKeyState(key));
        }

        public IntPtr GetFocus()
        {
            return NativeMethods.GetFocus();
        }

        public bool IsWindowVisible(IntPtr handle)
        {
            return NativeMethods.IsWindowVisible(handle);
        }

        /// <summary>
        /// Moves the window to the top of the Z order without moving or resizing it; without
        /// NoActivate the call may also activate it.
        /// </summary>
        public bool BringToFront(IntPtr windowHandle)
        {
            return NativeMethods.SetWindowPos(windowHandle, NativeMethods.HWND_TOP, 0, 0, 0, 0, SizingPositioningFlags.NoMove | SizingPositioningFlags.NoSize);
        }

        public bool ShowInactive(IntPtr windowHandle)
        {
            return NativeMethods.ShowWindow(windowHandle, WindowShowOption.ShowNoActivate);
        }

        public bool InvalidateArea(IntPtr windowHandle)
        {
            return NativeMethods.InvalidateRect(windowHandle, IntPtr.Zero, true);
        }

        public int GetSystemParametersInfo(int uAction, int uParam, out int lpvParam, int fuWinIni)
        {
            return NativeMethods.SystemParametersInfoGet(uAction, uParam, out lpvParam, fuWinIni);
        }

        public int SetSystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni)
        {
            return NativeMethods.SystemParametersInfoSet(uAction, uParam, lpvParam, fuWinIni);
        }

        /// <summary>
        /// Lists only windows of the calling thread, so this has to run on the thread that created
        /// the windows of interest.
        /// </summary>
        public IEnumerable<IntPtr> EnumCurrentThreadWindowsTopToBottom()
        {
            // The system enumerates a thread's top-level windows in Z-order, topmost first.
            var windows = new List<IntPtr>();
            NativeMethods.EnumThreadWindows(NativeMethods.GetCurrentThreadId(), (hwnd, lParam) => { windows.Add(hwnd); return true; }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// Shared by the public positioning methods; IntPtr.Zero with NoZorder leaves stacking
        /// unchanged, and a false return becomes Win32Exception.
        /// </summary>
        private static void SetWindowPos(IntPtr handle, IntPtr insertAfter, RECT rect, SizingPositioningFlags flags)
        {
            if (!NativeMethods.SetWindowPos(handle, insertAfter, rect.Left, rect.Top, rect.Width, rect.Height, flags))
            {
                throw new Win32Exception();
            }
        }

        private static IntPtr SetWindowLong(IntPtr windowHandle, int index, IntPtr value)
        {
            return IntPtr.Size == 8
                ? NativeMethods.SetWindowLongPtr64(windowHandle, index, value)
                : new IntPtr(NativeMethods.SetWindowLong32(windowHandle, index, value.ToInt32()));
        }

        private static void EnsureExtendedStyle(WindowLongParamIndex paramIndex)
        {
            if (paramIndex != WindowLongParamIndex.GWL_EXSTYLE)
            {
                throw new InvalidOperationException("Only the extended window style can be read or written, not " + paramIndex);
            }
        }

        /// <summary>
        /// Divides horizontal and vertical pixels per inch by 96 separately; IntPtr.Zero asks for
        /// the screen DC, which is released on every path.
        /// </summary>
        private static Vector GetScale(IntPtr handle)
        {
            IntPtr dc = NativeMethods.GetDC(handle);
            try
            {
                return new Vector(NativeMethods.GetDeviceCaps(dc, DeviceProperty.LogPixelsX) / DefaultDpi,
                                  NativeMethods.GetDeviceCaps(dc, DeviceProperty.LogPixelsY) / DefaultDpi);
            }
            finally
            {
                NativeMethods.ReleaseDC(handle, dc);
            }
        }

        private static Vector GetSystemScale()
        {
            return GetScale(IntPtr.Zero);
        }

        /// <summary>
        /// Owns a GDI bitmap. Zero and -1 count as invalid, so ReleaseHandle runs only for a real
        /// bitmap, and DeleteObject frees it once.
        /// </summary>
        private sealed class BitmapHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public BitmapHandle(IntPtr bitmap) : base(true)
            {
                SetHandle(bitmap);
            }

            protected override bool ReleaseHandle()
            {
                return NativeMethods.DeleteObject(handle);
            }
        }
    }
}
