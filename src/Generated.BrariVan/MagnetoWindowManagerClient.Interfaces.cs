// The Magneto window manager Plexus client's service interfaces, which MagnetoWindowManager.Plexus.cs and 093's
// MagnetoLaunchServiceImpl name, in the Plexus generated style (as 074's
// ToolbarClient.Interfaces.cs): the per-method Impl interfaces its MagnetoLaunchServiceImpl<T> constraint lists and
// the Proxy ones its AppLaunchRibbonServiceProxy implements.
namespace Generated.BrariVan
{
    public sealed partial class MagnetoWindowManagerClient
    {
        public interface IMagnetoLaunchServiceImpl :
            MagnetoLaunchService.IRelativeLaunchAppImpl,
            MagnetoLaunchService.ILaunchAppAsSiblingImpl
        {
        }

        public interface IAppLaunchRibbonServiceProxy :
            AppLaunchRibbonService.IWaitTillInitializedProxy,
            AppLaunchRibbonService.IInitializeRibbonServiceProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonForTabProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonHandleProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonForTabHandleProxy
        {
        }
    }
}
