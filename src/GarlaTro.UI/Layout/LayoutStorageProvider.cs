namespace GarlaTro.UI.Layout
{
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// Provides a single storage acceptable by the shell.
    /// </summary>
    internal sealed class LayoutStorageProvider : IPrerequisiteProvider<ILayoutStorage>
    {
        /// <summary>
        /// The resolved storage.
        /// </summary>
        private readonly Task<ILayoutStorage> _storageTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutStorageProvider"/> class.
        /// </summary>
        /// <param name="plugins">
        /// All provided plugins of <see cref="ILayoutStorage"/> type.
        /// </param>
        /// <param name="pluginsPermission">
        /// A value indicating the permission to enable plugins.
        /// </param>
        public LayoutStorageProvider(ILayoutStorage[] plugins, bool pluginsPermission)
        {
            Guard.ArgumentIsNotNull(plugins, nameof(plugins));
            // The storage is resolved once, in the constructor, and every prerequisite request
            // gets the same completed task.
            ILayoutStorage result = GetStorage(pluginsPermission, plugins);
            this._storageTask = result.FromValue();
        }

        /// <inheritdoc />
        public Task<ILayoutStorage> GetValueAsync(IPrerequisite prerequisite)
        {
            return this._storageTask;
        }

        /// <summary>
        /// Resolves a storage to be used by the shell.
        /// </summary>
        /// <param name="pluginsPermission">
        /// A value indicating the permission to enable plugins.
        /// </param>
        /// <param name="plugins">
        /// All provided plugins of <see cref="ILayoutStorage"/> type.
        /// </param>
        /// <returns>
        /// A resolved storage.
        /// </returns>
        private static ILayoutStorage GetStorage(bool pluginsPermission, ILayoutStorage[] plugins)
        {
            // A plugin is used only when exactly one is supplied. Zero plugins or several plugins
            // both fall back to the dummy storage.
            if (plugins.Length == 1)
            {
                return plugins[0];
            }

            // The fallback is never available. It is enabled only when plugins are not permitted,
            // so missing or ambiguous plugins read as disabled when plugins are allowed.
            return new DummyLayoutStorage(!pluginsPermission, false);
        }
    }
}
