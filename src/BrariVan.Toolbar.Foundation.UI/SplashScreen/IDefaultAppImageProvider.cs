namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    /// <summary>
    /// This provider just serves as singleton instance for some simple operations
    /// with the image of the app
    /// </summary>
    public interface IDefaultAppImageProvider
    {
        /// <summary>
        /// Shared placeholder images for apps without a loaded icon.
        /// </summary>
        AppImageViewModel DefaultGray { get; }

        AppImageViewModel Default { get; }
    }
}
