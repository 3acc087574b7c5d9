/*
 * Launch message for a bundle app. All its state comes from PackagedAppLaunchMessageBase, and
 * Accept only adds double dispatch, so a launch message visitor reaches the Visit overload for
 * this exact message type.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal sealed class MagnetoBundleAppLaunchMessage : PackagedAppLaunchMessageBase, IMagnetoBundleAppLaunchMessage
    {
        public MagnetoBundleAppLaunchMessage(IMagnetoBundleApp app, LaunchParameters parameters) : base(app, parameters)
        {
        }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
