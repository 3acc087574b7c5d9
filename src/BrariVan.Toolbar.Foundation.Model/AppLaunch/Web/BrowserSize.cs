namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// A size a browser asks its window to take, in pixels.
    /// </summary>
    public sealed class BrowserSize
    {
        public BrowserSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
