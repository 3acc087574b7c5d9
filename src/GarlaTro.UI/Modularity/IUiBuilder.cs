using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity
{
    using System.Threading.Tasks;

    /// <summary>
    /// Builds the user interface from component metadata and layouts.
    /// </summary>
    public interface IUiBuilder
    {
        /// <summary>
        /// Adds a component to be built.
        /// </summary>
        /// <param name="component">
        /// The <see cref="ComponentMetadata"/> of the component.
        /// </param>
        void AddComponent(ComponentMetadata component);

        /// <summary>
        /// Adds a layout of a component.
        /// </summary>
        /// <param name="componentLayout">
        /// The <see cref="UiComponentLayout"/> to be applied.
        /// </param>
        void AddComponentLayout(UiComponentLayout componentLayout);

        /// <summary>
        /// Builds the user interface asynchronously.
        /// </summary>
        /// <returns>
        /// A task completed when building is done.
        /// </returns>
        Task BuildAsync();

        /// <summary>
        /// Gets a task of building components.
        /// </summary>
        /// <returns>
        /// A result task.
        /// </returns>
        Task<bool> GetBuildingComponentsTask();

        /// <summary>
        /// Gets a task of building factories.
        /// </summary>
        /// <returns>
        /// A result task.
        /// </returns>
        Task<bool> GetBuildingFactoriesTask();
    }
}
