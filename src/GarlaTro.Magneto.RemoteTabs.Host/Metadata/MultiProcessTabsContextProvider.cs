/*
 * Returns a permission metadata context whose condition is that the "magneto.hostId" setting is
 * present.
 */
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata;

public class MultiProcessTabsContextProvider : IMetadataContextProvider
{
    public BaseMetadataContext GetMetadataContext()
    {
        return new PermissionMetadataContext(new SettingPresentPermission("magneto.hostId"));
    }
}
