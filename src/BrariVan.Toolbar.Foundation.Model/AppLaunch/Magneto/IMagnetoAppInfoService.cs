/*
 * Looks up the Magneto AppInfo record for an application key.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    public interface IMagnetoAppInfoService
    {
        AppInfo GetAppInfo(string appKey);
    }
}
