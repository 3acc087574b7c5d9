using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's INewWindowManager: every new window is let through to NewWindow2/NewWindow3, whose
    /// handlers decide.
    /// </summary>
    public class NewWindowManager : INewWindowManager
    {
        public int EvaluateNewWindow(
            string pszUrl, string pszName, string pszUrlContext, string pszFeatures, bool fReplace, uint dwFlags,
            uint dwUserActionTime) => HResults.S_OK;
    }
}
