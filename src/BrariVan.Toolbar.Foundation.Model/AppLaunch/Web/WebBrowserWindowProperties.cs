using BrariVan.Toolbar.DataAccess;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// How the toolbar window that holds a web app opens: its title and icon's app, size, state and
    /// whether the user may resize it.
    /// </summary>
    public class WebBrowserWindowProperties
    {
        public int AppId { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsResizable { get; set; }
        public AppInitialWindowState InitialWindowState { get; set; }
    }
}
