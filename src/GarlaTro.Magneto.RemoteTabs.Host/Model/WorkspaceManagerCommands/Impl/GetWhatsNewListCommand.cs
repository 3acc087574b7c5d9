/*
 * Fetches the what's-new list for the tabs of one window from the workspace client service and
 * hands it to the request args. The window id is first resolved to its controller. That
 * controller's tab ids are then sent through the service's Begin/End pair, wrapped as a task on
 * the background factory. A faulted call and an unknown window both complete the args with an
 * empty sequence instead of an error, so the requester still receives a list in those cases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class GetWhatsNewListCommand : IGetWhatsNewListCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<GetWhatsNewListCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IUiRepository _uiRepository;
        private readonly TaskFactory _backgroundTaskFactory;

        public GetWhatsNewListCommand(
            IUiRepository uiRepository,
            IWorkspaceClientService workspaceClientService,
            TaskFactory backgroundTaskFactory)
        {
            _uiRepository = uiRepository;
            _workspaceClientService = workspaceClientService;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public void Execute(GetListArgs args)
        {
            IMagnetoWindowComponentController parentWindowController;
            // Only a resolved window has tab ids to send. For an unknown window the service is not
            // called at all.
            if (_uiRepository.TryResolveController(args.WindowId, out parentWindowController))
            {
                // The returned task is not kept, so the outcome reaches the caller only through
                // args.CompleteOperation.
                _backgroundTaskFactory.FromAsync(
                        _workspaceClientService.BeginGetWhatsNewListAsync,
                        _workspaceClientService.EndGetWhatsNewListAsync,
                        parentWindowController.TabIds,
                        null)
                    .ContinueWith(whatsNewDtoTask =>
                    {
                        try
                        {
                            // Result rethrows a faulted service call as an AggregateException, and
                            // the catch turns it into a logged error and an empty list.
                            var result = whatsNewDtoTask.Result;

                            args.CompleteOperation(result);
                        }
                        catch (Exception exception)
                        {
                            Logger.ErrorFormat(
                                "Exception on getting what's new list for windowId: {0}, setting empty result",
                                exception, args.WindowId);
                            args.CompleteOperation(Enumerable.Empty<WhatsNewDto>());                           
                        }
                    }, _backgroundTaskFactory.Scheduler);
            }
            else
            {
                Logger.WarnFormat(
                    "Attempted to get what's new list for non-existing windowId: {0}, setting empty result",
                    args.WindowId);
                args.CompleteOperation(Enumerable.Empty<WhatsNewDto>());
            }

        }
    }
}
