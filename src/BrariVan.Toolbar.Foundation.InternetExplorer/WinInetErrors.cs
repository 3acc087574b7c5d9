namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Status codes of a failed navigation (DWebBrowserEvents2.NavigateError): HTTP statuses, or OK
    /// when there was no error.
    /// </summary>
    public enum WinInetErrors
    {
        OK = 0,
        HTTP_STATUS_BAD_REQUEST = 400,
        HTTP_STATUS_NOT_FOUND = 404,
        HTTP_STATUS_SERVER_ERROR = 500,
    }
}
