/*
 * Builds the Magneto web launch message from a web launch message and Magneto launch details. It
 * copies five values out of LaunchParameters: the provided inner layout, the skip-popup setting,
 * the topmost flag, and the width and height.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal sealed class MagnetoWebAppLaunchMessageFactory : IMagnetoWebAppLaunchMessageFactory
    {
        /// <summary>
        /// launchParameters is dereferenced with no null check, so a null argument throws a
        /// NullReferenceException.
        /// </summary>
        public IMagnetoWebAppLaunchMessage Create(
            IWebAppLaunchMessage webAppLaunchMessage,
            IMagnetoAppLaunchDetails magnetoAppLaunchDetails,
            LaunchParameters launchParameters)
        {
            return new MagnetoWebAppLaunchMessage(
                webAppLaunchMessage,
                magnetoAppLaunchDetails,
                launchParameters.ProvidedInnerLayout,
                launchParameters.SkipPopupSetting,
                launchParameters.IsTopmost,
                launchParameters.Width,
                launchParameters.Height);
        }
    }
}
