/*
 * Defines the contract of a window component that holds IMagnetoTabComponent children and exposes
 * them through Children and the generic container interfaces. It gathers many controller and
 * component-part interfaces into one type, so a single object serves as view controller, title,
 * selection, visibility, input, activation, suspending and closing handler. It also adds members
 * specific to windows: a native handle, grouping, resize mode and metadata. Its state can be
 * captured as a MagnetoWindowComponentState through IStateOriginator.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Contains container for IMagnetoTabComponent components
    /// </summary>
    /// <remarks>
    /// Wraps transparent window container
    /// </remarks>
    internal interface IMagnetoWindowComponent :
        IViewController,
        ITitleController,
        IController,
        ISelectionController,
        IVisibilityController,
        IInputController,
        IParentRegionController,
        IAvailabilityController,
        IClosingController,
        IActivationController,
        ISuspendingController,

        ITitleComponentPart,
        ISelectionComponentPart,
        IVisibilityComponentPart,
        IInputComponentPart,
        IActivationComponentPart,
        ISuspendingComponentPart,

        IMagnetoTabParentComponent,
        IUiComponent,
        IControllerProvider,
        IContainerController<IMagnetoTabComponent>,
        IContainerComponentPart<IMagnetoTabComponent>,
        IContentComponentPart,
        IStateOriginator<MagnetoWindowComponentState>, //the DTO
        IOriginalContentStatePart,
        IOrderComponentPart,
        ITaskFactoryComponentPart,
        IPermissionComponentPart,
        IObservablePermissionComponentPart,
        IDestroyComponentPart,
        IContentSerializerPart,
        IIconComponentPart,
        IContainerRegionObservable,
        IGroupingWindowComponentPart,
        ITitleOverrideController,
        IBeforeClosingComponentPart,
        IMagnetoWindowComponentController
    {
        /// <summary>
        /// Tab components currently held by this window.
        /// </summary>
        IEnumerable<IMagnetoTabComponent> Children { get; }
        IMagnetoWindow Window { get; }

        /// <summary>
        /// Native window handle as an IntPtr, the form Win32 calls expect.
        /// </summary>
        IntPtr WindowHandle { get; }

        /// <summary>
        /// Content to show in place of the normal content when the window is faulted; both readable
        /// and settable.
        /// </summary>
        object FaultedContent { get; set; }

        /// <summary>
        /// Identifier of the group this window belongs to; it is settable so the window can be
        /// moved between groups.
        /// </summary>
        Guid GroupId { get; set; }

        /// <summary>
        /// Read-only flag telling whether the window's group may be moved as a whole.
        /// </summary>
        bool IsGroupMovingEnabled { get; }

        /// <summary>
        /// A WPF ResizeMode value: NoResize, CanMinimize, CanResize or CanResizeWithGrip.
        /// </summary>
        ResizeMode ResizeMode { get; set; }

        IWindowStrategyControllerPart WindowStrategyControllerPart { get; }

        /// <summary>
        /// Metadata describing this component.
        /// </summary>
        ComponentMetadata Metadata { get; }
        /// <summary>
        /// Set group flag and insert tag into Window title
        /// </summary>
        void SetIsGrouped(bool isGrouped);
    }
}
