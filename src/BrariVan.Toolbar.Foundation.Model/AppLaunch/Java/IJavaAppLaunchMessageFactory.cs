/*
 * Declares the factory contract that turns a Java app and its launch parameters into a Java launch
 * message.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    internal interface IJavaAppLaunchMessageFactory
    {
        IJavaAppLaunchMessage Create(IJavaApp app, LaunchParameters launchParameters);
    }
}
