using System;
using System.Windows;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// The window (in this process, or a remote one) that shows a Magneto window component.
    /// </summary>
    internal interface IMagnetoWindow : IWindow, IIconComponentPart, IControlledSizeComponentController, IContentComponentPart, IViewButtonsComponentPart
    {
        IntPtr Handle { get; }

        string TitlePostfix { get; set; }

        object HeaderContent { get; set; }

        DataTemplate HeaderContentTemplate { get; set; }

        bool ShowInTaskbar { get; set; }

        bool IsRemoteClient { get; }

        bool IsGroupMovingEnabled { get; set; }

        /// <summary>
        /// Command of the window's own new-tab button, shown while the window holds a single tab.
        /// </summary>
        ICommand AddTabCommand { get; set; }

        bool ShouldSkipSplashOnRestore { get; }

        object AdornerContent { get; set; }

        FlashingDescriptor FlashingDescriptor { get; set; }

        bool IsAttached { get; }

        event EventHandler Attached;

        void SetContentSize(Size desiredSize, Size contentSize, Size footerSize);

        UIElement GetHoveredNewTabButton();

        UIElement GetNewTabButtonById(UiKey groupKey);
    }
}
