using System;
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// The window (in this process, or a remote one) that shows a Magneto window component.
    /// </summary>
    internal interface IMagnetoWindow : IWindow, IIconComponentPart, IControlledSizeComponentController, IContentComponentPart,
        IInputComponentPart, IEnableComponentPart, IViewButtonsComponentPart
    {
        IntPtr Handle { get; }

        string TitlePostfix { get; set; }

        object HeaderContent { get; set; }

        DataTemplate HeaderContentTemplate { get; set; }

        bool ShowInTaskbar { get; set; }

        bool IsRemoteClient { get; }

        /// <summary>
        /// Command of the window's own new-tab button, shown while the window holds a single tab.
        /// </summary>
        ICommand AddTabCommand { get; set; }

        bool ShouldSkipSplashOnRestore { get; set; }

        object AdornerContent { get; set; }

        FlashingDescriptor FlashingDescriptor { get; set; }

        bool IsAttached { get; }

        event EventHandler Attached;

        void SetContentSize(Size desiredSize, Size contentSize, Size footerSize);

        UIElement GetHoveredNewTabButton();

        UIElement GetNewTabButtonById(UiKey groupKey);

        /// <summary>
        /// Whether the window strategy's activation part applies to this window.
        /// </summary>
        bool ShouldApplyActivationStrategy { get; }

        /// <summary>
        /// The title, readable from any thread.
        /// </summary>
        string TitleSafe { get; }

        /// <summary>
        /// Raised when IsTopmost changes.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs<bool>> IsTopmostSafeChanged;

        /// <summary>
        /// True once a close was forced past the tabs' own closing checks.
        /// </summary>
        bool CloseForced { get; }

        bool IsGroupMovingEnabled { get; set; }

        bool IsGrouped { get; set; }

        bool IsGroupMoving { get; }

        ResizeMode ResizeMode { get; set; }

        bool AreGesturesEnabled { get; set; }

        ITabBadge Badge { get; set; }

        bool IsEditingTitle { get; set; }

        ICommand EditTitleCommand { get; set; }

        ICommand TitleEditConfirmedCommand { get; set; }

        ICommand TitleEditCanceledCommand { get; set; }

        ICommand ShareLayoutCommand { get; set; }

        SecondaryLoginStatusDto SecondaryLoginStatus { get; set; }

        bool IsNavigationEnabled { get; set; }

        bool IsAppLaunchEnabled { get; set; }

        bool IsRibbonWindowLoaded { get; set; }

        string NewApplicationsButtonTooltip { get; set; }

        UIElement NewApplicationsButton { get; }

        UIElement WhatsNew { get; }

        ICommand OpenWhatsNewCommand { get; }

        void SetNewApplicationsCommand(ICommand command);

        void SetWhatsNewCommand(ICommand command);

        void BindWhatsNewVm(WhatsNewViewModel whatsNewViewModel);

        void SetLayoutSize(Size size);

        void OnTabAdded(IMagnetoTabComponent tab);

        void OnTabRemoved(IMagnetoTabComponent tab);
    }
}
