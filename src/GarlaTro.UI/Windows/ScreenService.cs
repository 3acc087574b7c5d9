/*
 * Caches the display layout as an immutable snapshot, answers screen queries from it, and
 * refreshes it when the settings source signals a change. The constructor builds the first
 * SettingsState from IScreenSettings and subscribes to its Changed event. Each change builds a
 * fresh snapshot, swaps it into the volatile field and then re-raises Changed. Queries read the
 * current snapshot. Per-window lookups, and points outside every cached working area, go to
 * IScreenSettings directly. Default wires the shared ScreenSettings instance to the DPI-dependent
 * Windows API.
 */
using System;
using System.Linq;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Properties;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Windows;

public sealed class ScreenService : IScreenService
{
    private readonly IScreenSettings               _service;
    private readonly IWindowsApi                   _api;
    /// <summary>
    /// The snapshot is replaced whole rather than mutated. A reader that fetches it once gets
    /// values from a single layout, even while a change handler swaps in a new one.
    /// </summary>
    private volatile  ScreenService.SettingsState  _state;

    public static readonly IScreenService Default = new ScreenService(ScreenSettings.Instance, WinApi.DpiDepend);

    internal ScreenService(IScreenSettings service, IWindowsApi api)
    {
        Guard.ArgumentIsNotNull(api, nameof(api));
        Guard.ArgumentIsNotNull(service, nameof(service));
        _service = service;
        _api = api;
        _state = CreateSettings(service);
        // Through this handler the settings source keeps a reference to this instance.
        service.Changed += OnDisplaySettingsChanged;
    }

    public event EventHandler Changed;

    public Rect GetVirtualScreenBounds() => _state.GetVirtualScreen();

    public Size GetVirtualScreenSize() => _state.VirtualScreenSize();

    public Rect GetPrimaryScreenWorkingArea() => _state.GetPrimaryScreen();
        
    public Rect GetScreenWorkingAreaFromPoint(Point point)
    {
        Rect screen;
        // The working areas in the snapshot are tried first. A point outside all of them is
        // resolved by a live query instead of failing.
        return _state.TryGetScreenFromPoint(point, out screen) ? screen : _service.GetScreenWorkingAreaFromPoint(point);
    }
        
    public Rect GetScreenWorkingAreaFromWindow(IntPtr windowHandle) 
        => _service.GetScreenWorkingAreaFromWindow(windowHandle);
        
    public Rect GetScreenWorkingAreaFromMousePosition()
    {
        // The cursor position is turned into a WPF Point and sent through the same cache-then-live
        // lookup.
        POINT location = _api.GetMousePosition();
        var point = new Point(location.X, location.Y);
        return GetScreenWorkingAreaFromPoint(point);
    }

    public bool IsPointVisibleOnAnyScreen(Point point) => _state.IsPointVisible(point);

    public bool TryCorrectPosition(Rect rect, out Vector correction) => _state.TryCorrectPosition(rect, out correction);

    public Rect[] GetScreens() => _state.GetScreens();

    private static SettingsState CreateSettings(IScreenSettings service) 
        => new SettingsState(service.GetVirtualScreenBounds(), service.GetPrimaryScreenWorkingArea(), service.GetScreens());
        
    private void OnDisplaySettingsChanged(Object sender, EventArgs e)
    {
        // The new snapshot is stored before Changed is raised, so handlers that query this service
        // already see the new layout.
        _state = CreateSettings(_service);
        this.RaiseEvent(Changed, e);
    }

    /// <summary>
    /// Immutable holder for one layout: the virtual screen bounds, the primary working area and the
    /// working area of each screen.
    /// </summary>
    private sealed class SettingsState
    {
        private readonly Rect _virtualScreen;
        private readonly Rect _primaryScreen;
        private readonly Rect[] _screens;

        public SettingsState(Rect virtualScreen, Rect primaryScreen, Rect[] screens)
        {
            _virtualScreen = virtualScreen;
            _primaryScreen = primaryScreen;
            _screens = screens;
        }

        public Rect GetVirtualScreen()
        {
            return _virtualScreen;
        }

        public Size VirtualScreenSize()
        {
            return _virtualScreen.Size;
        }

        public Rect GetPrimaryScreen()
        {
            return _primaryScreen;
        }

        public Rect[] GetScreens()
        {
            // Copies the array so callers cannot alter the cached working areas that all readers
            // share.
            var clone = new Rect[_screens.Length];
            _screens.CopyTo(clone, 0);
            return clone;
        }

        public Boolean TryGetScreenFromPoint(Point point, out Rect rect)
        {
            // Scans in the order supplied by the settings source and returns the first match.
            // Where working areas touch or overlap, the earlier screen wins.
            for (Int32 i = 0; i < _screens.Length; i++)
            {
                Rect screenRect = _screens[i];
                if (screenRect.Contains(point))
                {
                    rect = screenRect;
                    return true;
                }
            }
            rect = default(Rect);
            return false;
        }

        public Boolean IsPointVisible(Point point)
        {
            Rect _;
            return TryGetScreenFromPoint(point, out _);
        }

        /// <summary>
        /// Computes the shift that moves rect back inside the virtual screen, each axis on its own,
        /// and returns true when any edge was outside. Bottom and Right are checked before Top and
        /// Left. When rect is larger than the virtual screen, the later check overwrites that axis,
        /// so the top or left edge is aligned. Example: virtual Top 0, Bottom 1080 with rect Top
        /// 1000, Bottom 1200 gives Y = -120; rect Top -50, Bottom 1200 gives Y = 50.
        /// </summary>
        public Boolean TryCorrectPosition(Rect rect, out Vector correction)
        {
            Boolean needsCorrection = false;
            correction = default(Vector);
            if (rect.Bottom > _virtualScreen.Bottom)
            {
                correction = new Vector(correction.X, _virtualScreen.Bottom - rect.Bottom);
                needsCorrection = true;
            }
            if (rect.Right > _virtualScreen.Right)
            {
                correction = new Vector(_virtualScreen.Right - rect.Right, correction.Y);
                needsCorrection = true;
            }
            if (rect.Top < _virtualScreen.Top)
            {
                correction = new Vector(correction.X, _virtualScreen.Top - rect.Top);
                needsCorrection = true;
            }
            if (rect.Left < _virtualScreen.Left)
            {
                correction = new Vector(_virtualScreen.Left - rect.Left, correction.Y);
                needsCorrection = true;
            }
            return needsCorrection;
        }
    }
}
