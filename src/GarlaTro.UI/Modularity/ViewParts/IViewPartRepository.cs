using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Provides view parts.
    /// </summary>
    public interface IViewPartRepository
    {
        /// <summary>
        /// Queries <see cref="IViewPart"/> instances for a specific component metadata.
        /// </summary>
        /// <param name="viewComponent">
        /// A <see cref="IUiComponent"/> instance that will be owner of <see cref="IViewPart"/> instances.
        /// </param>
        /// <param name="viewMetadata">
        /// A <see cref="ComponentMetadata"/> instance to enumerate <see cref="IViewPart"/> instances from.
        /// </param>
        /// <returns>
        /// A <see cref="IViewPart"/> instances found.
        /// </returns>
        Task<IViewPart> GetPartsAsync(IUiComponent viewComponent, ComponentMetadata viewMetadata);
    }
}
