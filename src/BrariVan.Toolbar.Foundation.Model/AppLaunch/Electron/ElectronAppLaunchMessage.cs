/*
 * Launch message for an Electron app that adds the runtime alias to the packaged-app message data
 * and routes visitors to their Electron-specific overload.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    internal sealed class ElectronAppLaunchMessage : PackagedAppLaunchMessageBase, IElectronAppLaunchMessage
    {
        public ElectronAppLaunchMessage(IElectronApp app, LaunchParameters parameters) : base(app, parameters)
        {
            // Read once at construction, so the message keeps this value even if the app's alias
            // changes later.
            ElectronRuntimeAlias = app.ElectronRuntimeAlias;
        }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }

        public string ElectronRuntimeAlias { get; }

    }
}
