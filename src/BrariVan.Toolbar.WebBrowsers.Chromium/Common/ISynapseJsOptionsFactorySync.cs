/*
 * Declares one callback taking a browser identifier and an AppConfigurationResponseMessage.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public interface ISynapseJsOptionsFactorySync
    {
        void OnBrowserConnected(int identifier, AppConfigurationResponseMessage connectionMessage);
    }
}
