/*
 * Tells the workspace client service that tabs were dropped into a window. It first collects the
 * current layout of every window and sends those window DTOs with the keys and moved tab ids.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class WindowDropInCommand : IWindowDropInCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<WindowDropInCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public WindowDropInCommand(IWorkspaceLayoutProvider workspaceLayoutProvider,
            IWorkspaceClientService workspaceClientService, IWindowsTitleRegistry windowsTitleRegistry)
        {
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _workspaceClientService = workspaceClientService;
            _windowsTitleRegistry = windowsTitleRegistry;
        }

        /// <summary>
        /// The returned task completes after the notification is sent, or after the warning when
        /// the window is missing. A fault in layout collection comes back through this task,
        /// because reading Result rethrows it.
        /// </summary>
        public Task Execute(long version, UiKey windowKey, UiKey droppedInWindowKey, UiKey[] movedTabIds)
        {
            Logger.InfoFormat(
                "Executing WindowDropIn command. Version: {0}, source window: {1}, target window: {2}, moved tab ids: {3}",
                version, droppedInWindowKey, windowKey, string.Join(";", movedTabIds));
            return _workspaceLayoutProvider.CollectWindows(false)
                .ContinueWith(t =>
                {
                    var windowsDto = t.Result.Select(w => w.WindowDto).ToArray();
                    // If windowKey is not among the collected windows, only a warning is logged:
                    // no running title is deleted and the service is not notified.
                    if (!windowsDto.Any(w => w.WindowId == windowKey))
                    {
                        Logger.WarnFormat(
                            "Unable to collect window layout during WindowDropIn. Window key: {0}", windowKey);
                        return;
                    }

                    // Windows dropping in has been created, the running state for it should
                    // be cleared if it is a duplicate one. Because if we have 2 windows w/ the
                    // same settings file, we had to reuse this old name during deserialization.
                    _windowsTitleRegistry.DeleteRunning(droppedInWindowKey);

                    // The service receives every collected window DTO, not only the two windows
                    // involved, along with the version passed to Execute.
                    _workspaceClientService.WindowDroppedIn(version, windowsDto, droppedInWindowKey, windowKey,
                        movedTabIds);
                });
        }
    }
}
