/*
 * Combines a web app launch message, Magneto launch details and launch parameters into a single
 * Magneto web launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
	internal interface IMagnetoWebAppLaunchMessageFactory
	{
		IMagnetoWebAppLaunchMessage Create(
			IWebAppLaunchMessage webAppLaunchMessage,
			IMagnetoAppLaunchDetails magnetoAppLaunchDetails,
			LaunchParameters launchParameters);
	}
}
