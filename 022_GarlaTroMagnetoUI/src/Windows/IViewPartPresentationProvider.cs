using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.RegionKeys;
using BrariVan.Shell.Core.Integration;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Factories;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IViewPartPresentationProvider
    {
        /// <summary>
        /// Builds the content part asynchronously; uiTaskFactory is given so that view work can be
        /// scheduled on the UI thread.
        /// </summary>
        Task<IContentComponentPart> GetAsync(IUiComponent components, TaskFactory uiTaskFactory);
    }
}
