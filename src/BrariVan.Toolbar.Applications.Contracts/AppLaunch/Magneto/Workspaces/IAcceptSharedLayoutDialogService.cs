/*
 * Shows the accept-shared-layout dialog for a given id and returns the chosen action, or runs an
 * action described by an automation DTO.
 */
using System.Threading.Tasks;
using BrariVan.Magneto.Automation.Contracts.Interaction;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IAcceptSharedLayoutDialogService
    {
        Task<AcceptSharedLayoutDialogAction> ShowDialog(string shuffledId);

        Task ExecuteAcceptSharedLayoutDialogAction(AcceptSharedLayoutDialogActionAutomationDto actionAutomationDto);
    }
}
