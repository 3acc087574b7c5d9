/*
 * Declares a factory that builds a packaged Java launch message from the app and its
 * LaunchParameters.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
	internal interface IPackagedJavaAppLaunchMessageFactory
	{
		IPackagedJavaAppLaunchMessage Create(IPackagedJavaApp app, LaunchParameters launchParameters);
	}
}
