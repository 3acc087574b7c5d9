/*
 * Keeps a thread-safe set of windows whose placement is to be saved, each paired with a save key
 * and save options. BeginTracking creates and registers the pair and returns it. The returned
 * object is the handle for StopTracking, and StopTrackingAll drains the whole set at once.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    public class TrackedWindow
    {
        public TrackedWindow(IWindow window, string saveKey, WindowSaveOptions options)
        {
            Window = window;
            SaveKey = saveKey;
            WindowSaveOptions = options;
        }

        public IWindow Window { get; }

        public string SaveKey { get; }
        public WindowSaveOptions WindowSaveOptions { get; }
    }

    public class TrackedWindows
    {
        /// <summary>
        /// TrackedWindow does not override equality, so the set compares by reference. Tracking the
        /// same window twice gives two separate entries.
        /// </summary>
        private readonly HashSet<TrackedWindow> _trackedWindows = new HashSet<TrackedWindow>();

        public bool StopTracking(TrackedWindow window)
        {
            // Returns false when the given object was never tracked or was already removed.
            lock (_trackedWindows)
                return _trackedWindows.Remove(window);
        }

        public TrackedWindow[] StopTrackingAll()
        {
            lock (_trackedWindows)
            {
                // Copying and clearing happen under one lock, so a window added concurrently lands
                // either in the returned array or in the emptied set, never lost between them.
                var result = _trackedWindows.ToArray();
                _trackedWindows.Clear();
                return result;
            }
        }

        public TrackedWindow BeginTracking(IWindow window, string saveKey, WindowSaveOptions options)
        {
            var trackedWindow = new TrackedWindow(window, saveKey, options);
            lock (_trackedWindows)
                _trackedWindows.Add(trackedWindow);
            return trackedWindow;
        }
    }
}
