/*
 * Stores and reads back two remembered user choices: the layout choice and the don't-ask-on-exit
 * choice. The setters are synchronous, while the getters return tasks, so reads may complete
 * later.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Provides remembered layout settings
    /// </summary>
    public interface IRememberedLayoutSettingProvider
    {
        void SetLayoutChoice(LayoutChoice layoutChoice);
        Task<LayoutChoice> GetLayoutChoice();
        void SetDontAskExitChoice(DontAskExitChoice dontAskChoice);
        Task<DontAskExitChoice> GetDontAskExitChoice();
    }
}
