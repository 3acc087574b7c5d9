using BrariVan.Synapse.WebBrowser;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Gives the Synapse options of a browser; null when that browser has none.
    /// </summary>
    public interface ISynapseJsOptionsFactorySafe
    {
        ISynapseJsOptions Create(int identifier);
    }
}
