using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Properties;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Windows;

/// <summary>
/// Returns one adapter per native window handle, held weakly so the cache does not keep adapters
/// alive.
/// </summary>
internal sealed class WindowAdapterFactory : IFactory<IntPtr, IWindow>, IFactory<Window, IWindow>, IFactory<Visual, IWindow>
{
    private readonly IWindowsApi                  _windowsApi;
    private readonly Dictionary<Int32, WeakReference> _windows = new Dictionary<Int32, WeakReference>();

    public WindowAdapterFactory(IWindowsApi windowsApi)
    {
        Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
        _windowsApi = windowsApi;
    }

    public IWindow Create(Visual visual)
    {
        // A null visual, or one not inside a Window, gives a null result.
        Window window = visual is null ? null : visual.GetWindow();
        return Create(window);
    }

    /// <summary>
    ///     Creates a <see cref="IWindow" /> instance, if there is a window with the specified
    ///     <paramref name="windowHandle" />.
    /// </summary>
    /// <remarks>
    ///     Returns null, if there is no window with <paramref name="windowHandle" />.
    /// </remarks>
    /// <param name="windowHandle">
    ///     The window handle of a window.
    /// </param>
    /// <returns>
    ///     Returns null, if there is no window with <paramref name="windowHandle" />,
    ///     otherwise a new or existing <see cref="IWindow" /> instance.
    /// </returns>
    public IWindow Create(IntPtr windowHandle)
    {
        // The handle is truncated to 32 bits for the key, matching TryGetWindowKey.
        var key = windowHandle.ToInt32();

        lock (_windows)
        {
            // A dead entry is overwritten below instead of removed, so keys of closed windows stay
            // until reused.
            if (_windows.TryGetValue(key, out WeakReference weakReference) && weakReference.IsAlive)
                return (IWindow) weakReference.Target;

            Window window = WinApi.GetWindow(windowHandle);
            if (window == null)
                return null;

            return CreateWindowAdapter(key, window);
        }
    }

    public IWindow Create(Window window)
    {
        // A window that implements IWindow itself is returned as is and never cached.
        if (!(window is IWindow adapter))
        {
            if (!TryGetWindowKey(window, out int key))
                return null;

            lock (_windows)
            {
                if (_windows.TryGetValue(key, out WeakReference weakReference) && weakReference.IsAlive)
                    return (IWindow)weakReference.Target;

                return CreateWindowAdapter(key, window);
            }
        }
        return adapter;
    }

    private static Boolean TryGetWindowKey(Window window, out Int32 key)
    {
        if (window is null)
        {
            key = 0;
            return false;
        }

        var helper = new WindowInteropHelper(window);
        try
        {
            key = helper.EnsureHandle().ToInt32();
            return true;
        }
        catch (InvalidOperationException)
        {
            key = 0;
            return false;
        }
    }

    private IWindow CreateWindowAdapter(Int32 key, Window window)
    {
        if (window is null)
            return null;

        // Windows implementing IWindow are cached as themselves rather than wrapped.
        IWindow adapter = (window as IWindow) ?? new WindowAdapter(_windowsApi, window);
        _windows[key] = new WeakReference(adapter);
        return adapter;
    }
}
