namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    /// <summary>
    /// WinINet option codes passed to InternetSetOption and InternetQueryOption.
    /// </summary>
    public enum InternetOption
    {
        INTERNET_OPTION_REFRESH = 37,
        INTERNET_OPTION_SETTINGS_CHANGED = 39,
        INTERNET_OPTION_PER_CONNECTION_OPTION = 75,
        INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81,
    }
}
