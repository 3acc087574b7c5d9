using System.Collections.Generic;

namespace BrariVan.Shell.Contracts.Modularity
{
    /// <summary>
    /// Defines an interface for a modules catalog.
    /// </summary>
    public interface IModuleCatalog
    {
        /// <summary>
        /// Gets a collection of configured <see cref="ModuleInfo"/>.
        /// </summary>
        /// <value>The collection of configured <see cref="ModuleInfo"/>.</value>
        IEnumerable<ModuleInfo> Modules { get; }
        /// <summary>
        /// Gives the modules that depend on the given module.
        /// </summary>
        IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo);
        /// <summary>
        /// Extends the list with the modules it depends on.
        /// </summary>
        IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules);
        /// <summary>
        /// Sets up the catalog.
        /// </summary>
        void Initialize();
        void AddModule(ModuleInfo moduleInfo);
    }
}
