/*
 * Describes the view that hosts a tab's content, footer and adorner. It raises events for load,
 * resize and active-state changes, and it reports content and footer sizes.
 */
using System;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentParts;
using BrariVan.Shell.Core;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IMagnetoWindowTabComponentView :
        IContentComponentPart,
        IInputComponentPart,
        IEnableComponentPart,
        ISelectionComponentPart
    {
        event RoutedEventHandler Loaded;
        event EventHandler<ResizedEventArgs> Resized;
        event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;

        object AdornerContent { get;set; }
        object FooterContent { get;set;}
        DataTemplate FooterContentTemplate { get;set;}
        bool IsActive { get; set; }

        bool IsLoaded { get; }

        /// <summary>
        /// Attach and Detach form a pair that connects the view and later disconnects it.
        /// </summary>
        void Attach();

        void Detach();

        /// <summary>
        /// Runs the given action on the UI thread, for callers that are on other threads.
        /// </summary>
        void InvokeOnUiThread(Action action);

        /// <summary>
        /// Measured sizes are read-only doubles; ContentWidth and ContentHeight are the content's,
        /// FooterWidth and FooterHeight the footer's.
        /// </summary>
        double ContentWidth { get;}
        double ContentHeight { get; }
        double FooterWidth { get; }
        double FooterHeight { get; }				
    }
}
