/*
 * Carries a packaged Java launch request. The base class holds the app and the launch parameters,
 * and this class adds the app's Java launch details so a message visitor can reach the runtime
 * settings.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    internal sealed class PackagedJavaAppLaunchMessage : PackagedAppLaunchMessageBase, IPackagedJavaAppLaunchMessage
    {
        public PackagedJavaAppLaunchMessage(IPackagedJavaApp app, LaunchParameters parameters) : base(app, parameters)
        {
            // The cast throws InvalidCastException if the packaged app does not also implement
            // IJavaApp.
            JavaAppDetails = ((IJavaApp)app).JavaAppLaunchDetails;
        }

        public IJavaAppLaunchDetails JavaAppDetails { get; }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
