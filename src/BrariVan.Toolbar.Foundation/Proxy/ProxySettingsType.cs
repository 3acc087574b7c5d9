/*
 * Selects how proxy settings apply: none, the system's, or manual.
 */
using YAXLib;

namespace BrariVan.Toolbar.Foundation.Proxy
{
    public enum ProxySettingsType
    {
        None,
        System,
        Manual
    }
}
