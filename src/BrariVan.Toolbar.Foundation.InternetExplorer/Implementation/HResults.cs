namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The HRESULT values the host site answers the browser with.
    /// </summary>
    internal static class HResults
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
        public const int INET_E_DEFAULT_ACTION = unchecked((int)0x800C0011);
    }
}
