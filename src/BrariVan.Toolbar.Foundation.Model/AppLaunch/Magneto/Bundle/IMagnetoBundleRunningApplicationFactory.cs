using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// Creates new instances of <see cref="IMagnetoBundleRunningApplication"/>
    /// </summary>
    public interface IMagnetoBundleRunningApplicationFactory
    {
        /// <param name="bundleAppLaunchMessage">Launch message that represents running Magneto bundle.</param>
        IMagnetoBundleRunningApplication Create(IMagnetoBundleAppLaunchMessage bundleAppLaunchMessage);
    }
}
