/*
 * Opens a Synapse connection to the toolbar endpoint with a thirty-second timeout and registers
 * the action host so the toolbar can call into mission control. The result of the connection
 * attempt is logged. The connected client lives only inside continuations. Once both the
 * connection attempt has finished and Dispose has been called, the client is disposed. If the
 * connection failed, there is nothing to dispose.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Synapse.Client;

namespace GarlaTro.Magneto.MissionControl.Synapse.ToolbarIntegration
{
    internal sealed class Toolbar1ProxyProvider : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<Toolbar1ProxyProvider>();
        private readonly Task _disposeTask;
        private readonly TaskCompletionSource<bool> _disposeTaskCompletionSource = new TaskCompletionSource<bool>();

        public Toolbar1ProxyProvider(string synapseEndpoint, IMissionControl1ActionHost host, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(host, nameof(host));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(synapseEndpoint, nameof(synapseEndpoint));

            Logger.InfoFormat("Mission control is connecting to toolbar {0}.", synapseEndpoint);

            var connectionFactory = new ConnectionFactory(synapseEndpoint, TimeSpan.FromSeconds(30));
            Task<IMissionControl1Client> clientTask = connectionFactory.Connect(new MissionControl1ClientConfig(host)).ContinueSynchronouslyWith(task =>
            {
                if (task.Exception != null)
                {
                    Logger.Error("Mission control did not connect to toolbar.", task.Exception);
                }
                else
                {
                    Logger.InfoFormat("Mission control connected to toolbar {0}.", synapseEndpoint);
                }

                // When the connection failed, reading task.Result throws here, so clientTask
                // faults and the dispose continuation sees its Exception.
                return task.Result;
            }, scheduler);

            // A TaskFactory bound to the same scheduler is needed because ContinueWhenAll is only
            // available through a factory.
            var copiedScheduler = new TaskFactory(scheduler);
            // If Dispose is never called, this continuation never runs and the client is not
            // released here.
            _disposeTask = copiedScheduler.ContinueWhenAll(clientTask, _disposeTaskCompletionSource.Task, (clientTaskResult, disposeTaskResult) =>
            {
                if (clientTaskResult.Exception == null)
                {
                    Logger.InfoFormat("Mission control connection to toolbar is disposed.");
                    clientTaskResult.Result.Dispose();
                }

                return true;
            });
        }

        public void Dispose()
        {
            // TrySetResult makes repeated Dispose calls harmless. The method only signals and does
            // not wait for _disposeTask.
            _disposeTaskCompletionSource.TrySetResult(true);
        }
    }
}
