/*
 * Launch message for a .NET app. It only passes the app and launch parameters to the packaged-app
 * message base and, when visited, calls the visitor overload chosen by its own static type.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    internal sealed class DotNetAppLaunchMessage : PackagedAppLaunchMessageBase, IDotNetAppLaunchMessage
    {
        public DotNetAppLaunchMessage(IDotNetApp app, LaunchParameters parameters) : base(app, parameters)
        {
        }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
