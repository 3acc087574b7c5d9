/*
 * Resolves asynchronously the content part that presents a UI component.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IViewPartPresentationProvider
    {
        /// <summary>
        /// The caller supplies the UI TaskFactory to schedule on.
        /// </summary>
        Task<IContentComponentPart> GetAsync(IUiComponent components, TaskFactory uiTaskFactory);
    }
}
