/*
 * Holds the read-only base settings for launching a browser control: an integer id, the initial
 * URL, the initial log folder and the browser type. All four are set once in the constructor, and
 * the type defaults to Ordinary when it is not given.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// This class is responsible for storing base properties for launching the web browser control.
    /// </summary>
    public class BrowserLaunchRequest
    {
        public BrowserLaunchRequest(int id, string initialUrl, string initialLogFolder, BrowserType browserType = BrowserType.Ordinary)
        {
            Id = id;
            InitialUrl = initialUrl;
            InitialLogFolder = initialLogFolder;
            BrowserType = browserType;
        }

        public int Id { get; }

        public string InitialUrl { get; }

        public string InitialLogFolder { get; }

        public BrowserType BrowserType { get; }

        public override string ToString()
        {
            // The id is printed without a label, giving text such as "Browser 3, BrowserType:
            // Ordinary, InitialUrl: …, InitialLogFolder: …".
            return $"Browser {Id}, {nameof(BrowserType)}: {BrowserType}, {nameof(InitialUrl)}: {InitialUrl}, " + 
                $"{nameof(InitialLogFolder)}: {InitialLogFolder}";
        }
    }
}
