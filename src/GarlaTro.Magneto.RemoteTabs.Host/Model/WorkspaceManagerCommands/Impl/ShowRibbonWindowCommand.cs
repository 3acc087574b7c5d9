/*
 * Forwards a ribbon-window launch request to the workspace client service, passing the request's
 * window rectangle position and button rectangle position through unchanged; nothing is checked or
 * transformed here.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
	internal class ShowRibbonWindowCommand : IShowRibbonWindowCommand
	{
		private readonly IWorkspaceClientService _workspaceClientService;

		public ShowRibbonWindowCommand(IWorkspaceClientService workspaceClientService)
		{
			_workspaceClientService = workspaceClientService;
		}

		public void Execute(NewRibbonWindowLaunchContextRequestDto request)
		{
			_workspaceClientService.ShowRibbonWindow(request.WindowRectanglePosition, request.ButtonRectanglePosition);
		}
	}
}
