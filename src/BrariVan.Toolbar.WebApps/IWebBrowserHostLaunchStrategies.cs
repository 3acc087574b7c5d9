namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// Starts the browser host from the toolbar's own folder.
    /// </summary>
    internal interface IWebBrowserHostLocalLaunchStrategy : IWebBrowserHostProcessFactory
    {
    }

    /// <summary>
    /// Starts the browser host from its installed package.
    /// </summary>
    internal interface IWebBrowserHostPackageLaunchStrategy : IWebBrowserHostProcessFactory
    {
    }
}
