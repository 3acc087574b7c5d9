/*
 * Tells the workspace client service that tabs were dropped out of a window. It collects the
 * current layouts of all windows and sends them with the window keys and moved tab ids.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class WindowDropOutCommand : IWindowDropOutCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<WindowDropOutCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;

        public WindowDropOutCommand(IWorkspaceLayoutProvider workspaceLayoutProvider,
            IWorkspaceClientService workspaceClientService)
        {
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _workspaceClientService = workspaceClientService;
        }

        /// <summary>
        /// The returned task ends after the notification or the warning. A faulted layout
        /// collection surfaces through it, because reading Result rethrows the fault.
        /// </summary>
        public Task Execute(long version, UiKey windowKey, UiKey droppedOutWindowKey, UiKey[] movedTabIds)
        {
            Logger.InfoFormat(
                "Executing WindowDropOut command. Version: {0}, source window: {1}, target window: {2}, moved tab ids: {3}",
                version, windowKey, droppedOutWindowKey, string.Join(";", movedTabIds));
            return _workspaceLayoutProvider.CollectWindows(false)
                .ContinueWith(t =>
                {
                    var windowsDto = t.Result.Select(w => w.WindowDto).ToArray();
                    // The notification is skipped only when neither key is among the collected
                    // windows. If at least one of the two windows is found, the service is still
                    // notified.
                    if (windowsDto.All(w => w.WindowId != windowKey && w.WindowId != droppedOutWindowKey))
                    {
                        Logger.WarnFormat(
                            "Unable to collect window layout during WindowDropOut. Source window: {0}, target window: {1}",
                            windowKey, droppedOutWindowKey);
                        return;
                    }

                    _workspaceClientService.WindowDroppedOut(version, windowsDto, windowKey, droppedOutWindowKey,
                        movedTabIds);
                });
        }
    }
}
