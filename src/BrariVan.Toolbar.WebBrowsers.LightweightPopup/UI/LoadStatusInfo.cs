/*
 * Describes the result of a page load: either the shared success instance, where only Successfully
 * is set, or a failure instance that carries the failing URL, error codes, error type and
 * description, app and browser details.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    public class LoadStatusInfo
    {
        /// <summary>
        /// The shared success value. Its string properties stay null, OriginalErrorCode is 0 and
        /// ErrorType holds the enum's default value.
        /// </summary>
        public static LoadStatusInfo SuccesStatusInfo = new LoadStatusInfo();

        public bool Successfully { get; }
        public string FailedUrl { get; }
        public string OriginalErrorCodeName { get; }
        public int OriginalErrorCode { get; }
        public LoadErrorType ErrorType { get; }
        public string ErrorDescription { get; }
        public string AppKey { get; }
        public string AppName { get; }
        public string InitialUrl { get; }
        public string BrowserType { get; }
        public string BrowserVersion { get; }

        private LoadStatusInfo()
        {
            Successfully = true;
        }

        /// <summary>
        /// Always builds a failure. The parameter order differs from the property order: initalUrl
        /// comes second, and appName comes after errorDescription.
        /// </summary>
        public LoadStatusInfo(string appKey, string initalUrl, string failedUrl, string originalErrorCodeName, int originalErrorCode, LoadErrorType errorType, string errorDescription, string appName, string browserType, string browserVersion)
        {
            Successfully = false;
            FailedUrl = failedUrl;
            OriginalErrorCodeName = originalErrorCodeName;
            OriginalErrorCode = originalErrorCode;
            ErrorType = errorType;
            ErrorDescription = errorDescription;
            AppKey = appKey;
            InitialUrl = initalUrl;
            AppName = appName;
            BrowserType = browserType;
            BrowserVersion = browserVersion;
        }
    }
}
