/*
 * Describes a packaged app launched as an Electron app: it reuses PackagedAppBase construction,
 * reports the Electron app type and launch progress kind, exposes the runtime alias from the app
 * details, and hands itself to a launch visitor.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public class ElectronApp : PackagedAppBase, IElectronApp
    {
        public ElectronApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider) : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        public override AppType Type
        {
            get { return AppType.Electron; }
        }

        public override ProgressType ProgressType
        {
            get { return ProgressType.ElectronAppLaunch; }
        }

        public string ElectronRuntimeAlias
        {
            get { return AppDetails.ElectronDetails.ElectronVersionAlias; }
        }

        public override void Accept(ILaunchableVisitor visitor)
        {
            // Overload resolution picks the visitor's Visit method for this concrete type.
            visitor.Visit(this);
        }
    }
}
