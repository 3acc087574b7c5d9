/*
 * Contract for exiting the workspace. By default it saves, passes no layout name and no
 * precollected layout, and uses the None don't-ask choice.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IExitCommand
    {
        /// <summary>
        /// A precollected layout lets a caller pass window data it already gathered, so the layout
        /// does not need to be collected again.
        /// </summary>
        Task Execute(IWorkspaceManagerState state,
            bool save = true,
            string layoutName = null,
            WindowLayoutData[] precollectedLayout = null,
            DontAskExitChoice dontAskChoice = DontAskExitChoice.None);
    }
}
