namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    /// <summary>
    /// WinINet option codes passed to InternetSetOption and InternetQueryOption.
    /// </summary>
    public enum InternetOption
    {
        INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81,
    }
}
