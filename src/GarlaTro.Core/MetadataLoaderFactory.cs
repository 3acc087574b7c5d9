using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Core.MetadataLoaders;

namespace GarlaTro.Core
{
    /// <summary>
    /// Factory for the default <see cref="IMetadataLoader"/> implementation
    /// </summary>
    internal sealed class MetadataLoaderFactory : IFactory< IPrerequisiteRepositoryController, IMetadataReader, TaskScheduler, IMetadataLoader >
    {
        /// <summary>
        /// Creates a new <see cref="IMetadataLoader"/> instance
        /// </summary>
        /// <returns>The created instance</returns>
        public IMetadataLoader Create( IPrerequisiteRepositoryController repository, IMetadataReader reader, TaskScheduler scheduler )
        {
            // Each call returns a new loader; no instance is shared.
            return new MetadataLoader( repository, reader, scheduler );
        }
    }
}
