/*
 * Loads the image reference for one what's-new entry by id through the workspace client service
 * and reports it through the args callback. The Begin/End pair is wrapped as a task on the
 * background factory. Its continuation completes the args with the returned string or, if the call
 * faulted, logs the error and completes with null.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class LoadWhatsNewImageCommand : ILoadWhatsNewImageCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<LoadWhatsNewImageCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskFactory _backgroundTaskFactory;

        public LoadWhatsNewImageCommand(
            IWorkspaceClientService workspaceClientService,
            TaskFactory backgroundTaskFactory)
        {
            _workspaceClientService = workspaceClientService;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public void Execute(LoadImageArgs args)
        {
            // Nothing waits on this task, so the caller learns the result only through
            // CompleteOperation.
            _backgroundTaskFactory.FromAsync(
                    _workspaceClientService.BeginLoadWhatsNewImageAsync,
                    _workspaceClientService.EndLoadWhatsNewImageAsync,
                    args.Id,
                    null)
                .ContinueWith(imageTask =>
                {
                    try
                    {
                        // Result rethrows a faulted call, and the catch reports that as a null
                        // result.
                        string imageUri = imageTask.Result;

                        args.CompleteOperation(imageUri);
                    }
                    catch (Exception exception)
                    {
                        Logger.ErrorFormat(
                            "Exception on getting what's new image for entry id '{0}', setting null result", exception, args.Id);
                        args.CompleteOperation(null);
                    }
                }, _backgroundTaskFactory.Scheduler);
        }
    }
}
