using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Entry point keys that identify browser window kinds.
    /// </summary>
    public static class MagnetoWebConstants
    {
        /// <summary>
        /// Launching entry point will be aborted if there is a running browser window tab with this
        /// <paramref name="entryPointKey"/>.
        /// </summary>
        public const string BrowserWindowEntryPointKey = "BrowserWindow";

        /// <summary>
        /// Launching entry point will be aborted if there is a running browser window tab with this
        /// <paramref name="entryPointKey"/>.
        /// </summary>
        public const string UntabbableBrowserWindowEntryPointKey = "UntabbableBrowserWindow";

        /// <summary>
        /// Launching entry point will be aborted if there is a running browser window tab with this
        /// <paramref name="entryPointKey"/>.
        /// </summary>
        public const string DetachedBrowserWindowEntryPointKey = "DetachedBrowserWindow";

        /// <summary>
        /// Launching entry point will be aborted if there is a running browser window tab with this
        /// <paramref name="entryPointKey"/>.
        /// </summary>
        public const string MaximizedDetachedBrowserWindowEntryPointKey = "MaximizedDetachedBrowserWindow";

        /// <summary>
        /// Entry point key for a popup browser window.
        /// </summary>
        public const string PopupBrowserWindowEntryPointKey = "PopupWindow";

        /// <summary>
        /// Entry point key for a maximized popup browser window.
        /// </summary>
        public const string MaximizedPopupBrowserWindowEntryPointKey = "MaximizedPopupWindow";
    }
}

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Border sizes used when positioning Magneto web windows.
    /// </summary>
    public static class MagnetoConstants
    {
        /// <summary>
        /// <para>There is a hack done for NewWave Summit Edition 2017. They changed Magneto layout at one day before
        /// the release. So it was necessary to correct widths and heights of the launching apps which were written
        /// in preferences database. Unfortunately, they imposed a limit of 10px for width and 30px for height of the
        /// border which contains the browser area itself. So launching ESP's competitive report produced the offset.
        /// </para>
        /// <para>When you start a Magneto web application you specify width, height, x-offset and y-offset as a launch parameters.
        /// The dimensions are applied to the browser area itself and do NOT include window borders. The offsets
        /// are relative to the left-top corner of the browser area as well. So when you move the app to the top-left corner
        /// of the desktop area, it appears slightly at the right and slightly at the bottom, because the window's border
        /// occupied some space.</para>
        /// <para>Technically Magneto merges 4-point size from Magneto Preferences DB with app shell's borders size from GUI DB.</para>
        /// <para>Here we specify the unified border's sum size. So if real browser borders are less than that sum, the app
        /// gets an offset. If the borders are thicker, the app goes to the left and/or to the top.</para>
        /// </summary>
        public const int MagnetoWindowBorderSumWidth = 10;

        /// <summary>
        /// <para>There is a hack done for NewWave Summit Edition 2017. They changed Magneto layout at one day before
        /// the release. So it was necessary to explain Magneto it must not take the window height from the GuiDB as the window
        /// does not use toolbox bar and does use various borders. By this time those borders sum height is about 30 px.
        /// </para>
        /// <para>When you start a Magneto web application you specify width, height, x-offset and y-offset as a launch parameters.
        /// The dimensions are applied to the browser area itself and do NOT include window borders. The offsets
        /// are relative to the left-top corner of the browser area as well. So when you move the app to the top-left corner
        /// of the desktop area, it appears slightly at the right and slightly at the bottom, because the window's border
        /// occupied some space.</para>
        /// <para>Technically Magneto merges 4-point size from Magneto Preferences DB with app shell's borders size from GUI DB.</para>
        /// <para>Here we specify the unified border's sum size. So if real browser borders are less than that sum, the app
        /// gets an offset. If the borders are thicker, the app goes to the left and/or to the top.</para>
        /// </summary>
        public const int MagnetoWindowBorderSumHeight = 30;
    }
}
