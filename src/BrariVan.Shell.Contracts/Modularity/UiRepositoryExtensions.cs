namespace BrariVan.Shell.Contracts.Modularity
{
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Controllers;

    using GarlaTro.UI.Modularity;

    /// <summary>
    /// Provides access to helper extensions for the <see cref="IUiRepository"/> interface
    /// </summary>
    public static class UiRepositoryExtensions
    {
        /// <summary>
        /// Returns the reference to the top level region (module), if any, for the given controller
        /// </summary>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <returns>
        /// The <see cref="UiKey"/>.
        /// </returns>
        public static UiKey ResolveTopLevelRegion(this IUiRepository repository, IController controller)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(controller, "controller");

            IController topLevel = controller;

            // Walks up the region chain until a controller has no parent region. Each step asks
            // the repository, so every parent region must resolve to a controller.
            while (!topLevel.RegionKey.IsEmpty)
            {
                topLevel = repository.ResolveController<IController>(topLevel.RegionKey);
            }

            // A controller with an empty RegionKey is its own top level, so its own key is
            // returned.
            return topLevel.ComponentKey;
        }
    }
}
