/*
 * Marks a set of what's-new entries as read through the workspace client service and signals
 * completion through the args. Only the entries' ids are sent, as an array. The continuation
 * completes the args whether the call succeeded or faulted, logging any fault.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class MarkWhatsNewAsReadCommand : IMarkWhatsNewAsReadCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<MarkWhatsNewAsReadCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskFactory _backgroundTaskFactory;

        public MarkWhatsNewAsReadCommand(
            IWorkspaceClientService workspaceClientService,
            TaskFactory backgroundTaskFactory)
        {
            _workspaceClientService = workspaceClientService;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public void Execute(MarkAsReadArgs args)
        {
            // The ids are projected and copied with ToArray before the service call starts, so a
            // null list throws synchronously from Execute rather than faulting the task.
            _backgroundTaskFactory.FromAsync(
                    _workspaceClientService.BeginMarkAsReadAsync,
                    _workspaceClientService.EndMarkAsReadAsync,
                    args.WhatsNewToMarkList.Select(x => x.Id).ToArray(),
                    null)
                .ContinueWith(markAsReadTask =>
                {
                    try
                    {
                        // Wait rethrows a faulted call so the catch can log it. Both branches
                        // complete the args the same way, so the caller cannot tell success from
                        // failure.
                        markAsReadTask.Wait();

                        args.CompleteOperation();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("Exception on marking what's new items as read", exception);
                        args.CompleteOperation();
                    }
                }, _backgroundTaskFactory.Scheduler);
        }
    }
}
