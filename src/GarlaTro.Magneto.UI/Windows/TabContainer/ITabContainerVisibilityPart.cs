/*
 * Narrows IVisibilityComponentPart by redeclaring the visibility-changing event with the new
 * modifier.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Common;
using System.Windows;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal interface ITabContainerVisibilityPart :IVisibilityComponentPart
    {
        /// <summary>
        /// Callers working through this interface bind to this declaration instead of any
        /// same-named inherited event.
        /// </summary>
        new event System.EventHandler<PropertyChangedEventArgs<bool>> IsVisibileChanging;
    }
}
