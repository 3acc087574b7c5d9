/*
 * Persists and restores each window's size, position and state under a string key inside a
 * settings object of type T. Attach applies any saved entry to the window and hooks Closing so the
 * window is saved when it closes. On toolbar shutdown, every window still tracked is saved through
 * its own dispatcher. The close handler and the shutdown path share TrackedWindows: the close
 * handler saves only when StopTracking returns true, and shutdown saves only the windows that
 * StopTrackingAll returns. After a restore, a window that no single screen's working area fully
 * contains is centred on the screen with the mouse cursor.
 */
using Common.Logging;
using BrariVan.Scaffolding;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.ScreenManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    [ManualRegistration]
    public class WindowSettingsService<T> : IWindowSettingsService where T : WindowSettings, new()
    {
        private static readonly ILog Log = LogManager.GetLogger<WindowSettingsService<T>>();

        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// The screen service is fetched from this factory each time it is needed, not kept from
        /// construction.
        /// </summary>
        private readonly Func<IScreenService> _screenServiceFactory;
        private readonly TrackedWindows _windowsBeingTracked = new TrackedWindows();

        public WindowSettingsService(ISettingsProvider settingsProvider, Func<IScreenService> screenServiceFactory, IToolbarContext toolbarContext)
        {
            _settingsProvider = settingsProvider;
            _screenServiceFactory = screenServiceFactory;

            // Registers the shutdown hook for the service's whole lifetime, so open windows are
            // saved when the toolbar exits.
            toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
        }

        public Task<bool> Attach(IWindow window, string saveKey, WindowSaveOptions options)
        {
            // Attach touches the window's properties and events, so it must be called on the
            // thread that owns the window.
            window.VerifyAccess();
            var trackedWindow = _windowsBeingTracked.BeginTracking(window, saveKey, options);
            // The handler starts as null so the lambda can refer to itself and unsubscribe. It
            // therefore runs only on the first Closing, even if that close is cancelled.
            CancelEventHandler windowOnClosing = null;
            windowOnClosing = async (sender, args) => {
                window.Closing -= windowOnClosing;
                if (_windowsBeingTracked.StopTracking(trackedWindow))
                    await SaveWindowState(trackedWindow).ConfigureAwait(false);
            };
            window.Closing += windowOnClosing;

            // Returns true only when a saved entry existed and was applied without an exception.
            return LoadWindowState(window, saveKey, options);
        }

        private async Task PersistWindowPositions()
        {
            var windowsBeingTracked = _windowsBeingTracked.StopTrackingAll();

            foreach (var trackedWindow in windowsBeingTracked)
            {
                // The save is queued on the window's own dispatcher because it reads window
                // properties. The wait races a five-second delay. Windows are handled one at a
                // time, so three stalled windows can hold up shutdown for up to fifteen seconds.
                var persistPositionTask = trackedWindow.Window.InvokeInDispatcherAsync(() => SaveWindowState(trackedWindow), DispatcherPriority.Normal);
                var timeOutTask = Task.Delay(TimeSpan.FromSeconds(5));
                await TaskHelper.WhenAny(persistPositionTask, timeOutTask).Unwrap();
            }
        }

        private void OnToolbarShuttingDown(RegisterAsyncOperation registerTask)
        {
            registerTask(PersistWindowPositions);
        }

        private async Task<bool> LoadWindowState(IWindow window, string saveKey, WindowSaveOptions options)
        {
            Log.DebugFormat("Loading window position with key '{0}'", saveKey);

            var settings = await _settingsProvider.GetSettingsAsync<T>();
            // A missing dictionary is replaced with an empty one, so an unknown key returns false
            // and the window keeps its defaults.
            if (settings.Windows == null)
                settings.Windows = new Dictionary<string, WindowSetting>();

            if (!settings.Windows.ContainsKey(saveKey))
            {
                Log.DebugFormat("No window settings found for '{0}'", saveKey);
                return false;
            }

            // Restore errors are logged and reported as false instead of failing Attach.
            try
            {
                RestorePosition(window, saveKey, settings, options);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Failed to restore window position, key=" + saveKey, e);
                return false;
            }
        }

        private void RestorePosition(IWindow window, string saveKey, T settings, WindowSaveOptions options)
        {
            var windowSetting = settings.Windows[saveKey];

            if ((options & WindowSaveOptions.Size) == WindowSaveOptions.Size)
            {
                // A size is applied only when both dimensions were saved. Position below follows
                // the same rule.
                if (windowSetting.Height.HasValue && windowSetting.Width.HasValue)
                {
                    window.Width = windowSetting.Width.Value;
                    window.Height = windowSetting.Height.Value;
                }
            }

            if ((options & WindowSaveOptions.Position) == WindowSaveOptions.Position)
            {
                if (windowSetting.Left.HasValue && windowSetting.Top.HasValue)
                {
                    // Manual startup location makes the window use the restored Top and Left
                    // values.
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                    window.Top = windowSetting.Top.Value;
                    window.Left = windowSetting.Left.Value;
                }
            }
            // The window state is restored whatever the options, matching SaveWindowState, which
            // always records it.
            if (windowSetting.WindowState.HasValue)
            {
                var windowState = windowSetting.WindowState.Value;
                Log.Debug($"Restoring window state {windowState} to window {window.GetType().Name}");
                window.WindowState = windowState;
            }

            EnsureOnScreen(window, saveKey);

            Log.DebugFormat("Window settings restored for '{0}' - '{1}'", saveKey, windowSetting);
        }

        private void EnsureOnScreen(IWindow window, string saveKey)
        {
            var windowRect = new Rect(window.Left, window.Top, window.Width, window.Height);
            if (!IsVisibleOnAnyScreen(windowRect))
            {
                Log.WarnFormat("Window position for '{0}' is offscreen, window will be centered ", saveKey);
                var screenService = _screenServiceFactory();
                screenService.CentreWpfWindowOnScreen(window, screenService.GetScreenWithMouseCursor());
            }
        }
        private bool IsVisibleOnAnyScreen(Rect rect)
        {
            // The window must fit entirely inside one screen's DPI-converted working area. For
            // example, with a working area of 0..1920, a window at left 1800 with width 400 ends
            // at 2200 and fails the check, even if a second monitor covers the overflow.
            return _screenServiceFactory().GetScreens().Any(screen => screen.ConvertRectWithDpi(screen.WorkingArea).Contains(rect));
        }

        private async Task SaveWindowState(TrackedWindow trackedWindow)
        {
            try
            {
                // A new setting replaces the old entry, so fields left out by the options become
                // null. For example, with Size only, the saved Top and Left are cleared and the
                // next restore skips position.
                var windowSetting = new WindowSetting();
                var options = trackedWindow.WindowSaveOptions;
                if ((options & WindowSaveOptions.Size) == WindowSaveOptions.Size)
                {
                    windowSetting.Width = trackedWindow.Window.Width;
                    windowSetting.Height = trackedWindow.Window.Height;
                }
                if ((options & WindowSaveOptions.Position) == WindowSaveOptions.Position)
                {
                    windowSetting.Top = trackedWindow.Window.Top;
                    windowSetting.Left = trackedWindow.Window.Left;
                }
                windowSetting.WindowState = trackedWindow.Window.WindowState;

                Log.Debug($"Saving window position with key '{trackedWindow.SaveKey}' - '{windowSetting}'");

                // The update inserts or overwrites this key's entry and leaves other keys
                // untouched.
                await _settingsProvider.UpdateSettings<T>(s =>
                {
                    if (s.Windows == null)
                        s.Windows = new Dictionary<string, WindowSetting>();

                    if (s.Windows.ContainsKey(trackedWindow.SaveKey))
                        s.Windows[trackedWindow.SaveKey] = windowSetting;
                    else s.Windows.Add(trackedWindow.SaveKey, windowSetting);

                    return s;
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Errors are logged instead of thrown, so closing and shutdown carry on.
                Log.Error("Failed to save window position, key=" + trackedWindow.SaveKey, e);
            }
        }
    }
}
