/*
 * Declares async loading and saving of ProxySettings.
 */
using BrariVan.Toolbar.Foundation.Proxy;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

public interface IProxySettingsRepository
{
    Task<ProxySettings> LoadProxySettingsAsync();
    Task SaveProxySettingsAsync(ProxySettings proxySettings);
}
