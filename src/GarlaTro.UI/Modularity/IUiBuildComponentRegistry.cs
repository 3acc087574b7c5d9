using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Registry for building componets.
    /// </summary>
    internal interface IUiBuildComponentRegistry
    {
        /// <summary>
        /// Registers a group of descriptors for building components.
        /// </summary>
        /// <param name="descriptors">
        /// Building component descriptors.
        /// </param>
        void RegisterBuildingComponents(BuildingComponentDescriptor[] descriptors);
    }
}
