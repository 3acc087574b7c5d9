using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentParts;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// One tab of a Magneto window: a view component held by a tab parent (the window or its tab
    /// control region).
    /// </summary>
    internal interface IMagnetoTabComponent : IUiComponent, IActivationComponentPart, ITitleComponentPart, IIconComponentPart, IMenuComponentController, IDestroyComponentPart,
        ISelectionComponentPart, IContentComponentPart, IContentSerializerPart, IOriginalContentStatePart,
        IObservablePermissionComponentPart, IPermissionComponentPart, IAvailabilityController, IStateOriginator<MagnetoWindowTabState>,
        ISizeComponentController, IViewButtonsComponentPart, IControlledSizeComponentController
    {
        IMagnetoTabParentComponent Container { get; set; }

        /// <summary>
        /// Metadata the tab was created with.
        /// </summary>
        ComponentMetadata Metadata { get; }

        bool IsModal { get; }

        bool IsGroupMovingEnabled { get; }

        bool CanBeClosed { get; }

        event EventHandler CanBeClosedChanged;

        object FaultedContent { get; set; }

        IMagnetoWindowTabComponentView ComponentView { get; }

        bool WasEverVisible { get; }

        WindowOwnerOption Owner { get; }

        WindowPlacement? Placement { get; }

        bool ShowInTaskbar { get; }

        bool? ShowMaximized { get; }

        event EventHandler ShowMaximizedChanged;

        ViewStyle ViewStyle { get; }

        bool IsSingleComponent { get; set; }

        ITabBadge Badge { get; }

        event EventHandler<PropertyChangedEventArgs<ITabBadge>> BadgeChanged;

        bool Close();

        bool OnClosing();

        Task<bool> SetCanBeClosedAsync(bool value);

        void SetTitleOverride(string title);

        void OnAttachToWindowComponent(IMagnetoWindowComponent magnetoWindowComponent);
    }
}
