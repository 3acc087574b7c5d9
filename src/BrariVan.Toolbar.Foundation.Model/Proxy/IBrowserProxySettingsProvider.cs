/*
 * Exposes browser ProxySettings and an async Initialize step.
 */
using BrariVan.Toolbar.Foundation.Proxy;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

public interface IBrowserProxySettingsProvider
{
    ProxySettings ProxySettings { get; }

    Task Initialize();
}
