using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Represents an structured component or view part.
    /// </summary>
    /// <remarks>
    /// The <see cref="IViewPart"/> is used as an abstraction of a component part in <see cref="IUiComponent"/>.
    /// Many parts can be attached as a tree to its <see cref="IUiComponent"/> owner. Only <see cref="ComponentMetadata"/> (which represents a controller data) could be an owner of <see cref="IViewPart"/> tree.
    /// </remarks>
    public interface IViewPart
    {
        /// <summary>
        /// Gets a view part key.
        /// </summary>
        UiKey Key { get; }

        /// <summary>
        /// Gets a <see cref="IUiComponent"/> reference which contains this view part in a tree.
        /// </summary>
        IUiComponent OwningComponent { get; }

        /// <summary>
        /// Gets a <see cref="IUiComponent"/> reference related to this view part. 
        /// </summary>
        /// <remarks>
        /// For <see cref="ComponentPartMetadata"/> of specialized data the <see cref="Component"/> should point to the component which contains all controllers of such a part.
        /// For example, all <c>FrameViewPartConnectorMetadata</c> and <c>ComponentViewPartConnectorMetadata</c> metadata which represents the <c>FrameViewPartConnectorController</c>, should point to the <see cref="Component"/> representing the <see cref="ComponentMetadata"/> controller.
        /// </remarks>
        IUiComponent Component { get; }

        /// <summary>
        /// Gets an enumeration of a sub parts.
        /// </summary>
        IEnumerable<IViewPart> Items { get; }

        /// <summary>
        /// Gets an order of a view part.
        /// </summary>
        long Order { get; }
    }
}
