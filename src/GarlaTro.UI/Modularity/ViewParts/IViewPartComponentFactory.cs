using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Factory which builds view part components.
    /// </summary>
    internal interface IViewPartComponentFactory
    {
        /// <summary>
        /// Handles region added notification.
        /// </summary>
        /// <param name="regionKey">
        /// A newly added regin ui key
        /// </param>
        void OnRegionAdded(UiKey regionKey);

        /// <summary>
        /// Handles region removed notification.
        /// </summary>
        /// <param name="regionKey">
        /// A newly removed regin ui key.
        /// </param>
        void OnRegionRemoved(UiKey regionKey);

        /// <summary>
        /// Creates view part components asynchronously.
        /// </summary>
        /// <param name="context">
        /// A context of parts construction
        /// </param>
        /// <returns>
        /// A resulting task.
        /// </returns>
        Task<IUiComponent[]> CreateViewPartComponetsAsync(ViewPartContext context);
    }
}
