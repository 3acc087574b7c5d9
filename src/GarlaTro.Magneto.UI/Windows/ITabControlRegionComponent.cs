/*
 * Describes a tab-control region component that holds IMagnetoTabComponent children. It joins the
 * container and parent-region contracts with tab commands: add, activate, share current, close and
 * navigation status.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface ITabControlRegionComponent :
        IMagnetoTabParentComponent,
        IUiComponent,
        IController,
        IControllerProvider,
        IContainerController<IMagnetoTabComponent>,
        IContainerComponentPart<IMagnetoTabComponent>,
        IParentRegionController,
        IAddTabCommandComponentController,
        IActivateTabCommandComponentController,
        IShareCurrentTabController,
        ICloseTabController,
        IWindowNavigationStatusController
    {
        /// <summary>
        /// Tab components currently contained in this region.
        /// </summary>
        IEnumerable<IMagnetoTabComponent> Children { get; }
    }
}
