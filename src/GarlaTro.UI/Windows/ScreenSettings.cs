/*
 * Reads the current monitor layout on demand, converting each monitor's working area through its
 * ConvertRectWithDpi, and reports layout changes. The single instance subscribes to both user
 * preference and display settings changes from SystemEvents. It forwards each one as its own
 * Changed event and leaves any rebuilding of cached data to subscribers.
 */
using System;
using System.Linq;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Properties;
using Microsoft.Win32;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;
using Screen = GarlaTro.UI.Utility.Screen;

namespace GarlaTro.UI.Windows;

internal sealed class ScreenSettings : IScreenSettings
{
    public static readonly ScreenSettings Instance = new ScreenSettings();

    private ScreenSettings()
    {
        SystemEvents.UserPreferenceChanged += OnSettingsChanged;
        SystemEvents.DisplaySettingsChanged += OnSettingsChanged;
    }

    public event EventHandler Changed;

    public Rect GetPrimaryScreenWorkingArea()
    {
        // Single throws if no screen, or more than one, reports IsPrimary.
        Screen primary = Screen.GetScreens().Single(s => s.IsPrimary);
        return primary.ConvertRectWithDpi(primary.WorkingArea);                
    }

    public Rect GetScreenWorkingAreaFromPoint(Point point)
    {
        Screen screen = Screen.FromPoint(point);
        return screen.ConvertRectWithDpi(screen.WorkingArea);
    }
        
    public Rect GetScreenWorkingAreaFromWindow(IntPtr windowHandle)
    {
        Screen screen = Screen.FromWindow(windowHandle);
        return screen.ConvertRectWithDpi(screen.WorkingArea);
    }

    /// <summary>
    /// Read from SystemParameters, which WPF reports in device-independent units.
    /// </summary>
    public Rect GetVirtualScreenBounds()
        => new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
            SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

    public Rect[] GetScreens()
    {
        // The result keeps the order of Screen.GetScreens, one working area per screen.
        Screen[] screens = Screen.GetScreens();
        var scaled = new Rect[screens.Length];
        for (Int32 i = 0; i < screens.Length; i++)
        {
            Screen screen = screens[i];
            scaled[i] = screen.ConvertRectWithDpi(screen.WorkingArea);
        }
        return scaled;
    }

    private void OnSettingsChanged(Object sender, EventArgs eventArgs) 
        => this.RaiseEvent(Changed, eventArgs);
}
