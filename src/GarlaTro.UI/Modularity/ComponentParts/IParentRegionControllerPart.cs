using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity.ComponentParts
{
    using System;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// Specifies the contract for handling of parent regions (regions associated with parent instances of components).
    /// </summary>
    /// <remarks>
    /// <see cref="IParentRegionControllerPart"/> is required to maintain parent region in the special cases like moving components into tab groups, or floating tabs.
    /// </remarks>
    public interface IParentRegionControllerPart
    {
        /// <summary>
        /// Occurs when the key associated to parent component is changed.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged;

        /// <summary>
        /// Gets the region key associated to parent component.
        /// </summary>
        UiKey RegionKey { get; }

        /// <summary>
        /// Changes the parent component of the tab, which may lead the client component to be moved into the new group.
        /// </summary>
        /// <param name="newRegionkey">
        /// The <see cref="UiKey"/> key of new component specifying the upper group or docking interface where we want to put the client tab.
        /// </param>
        Task<UiKey> MoveToRegion(UiKey newRegionkey);
    }
}
