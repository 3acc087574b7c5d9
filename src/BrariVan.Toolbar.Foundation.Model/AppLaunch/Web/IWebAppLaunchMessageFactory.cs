/*
 * Declares a factory that builds a web launch message from a web app and its LaunchParameters, in
 * the same shape as the packaged Java factory.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	internal interface IWebAppLaunchMessageFactory
	{
		IWebAppLaunchMessage Create(IWebApp webApp, LaunchParameters launchParameters);
	}
}
