/*
 * The WCF service object the host exposes to a client: one shared instance whose
 * WaitForIncomingCallTask completes when a client calls Finish. Its service behavior allows
 * concurrent calls, runs them without a synchronization context, and includes exception details in
 * faults.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.IpcChecker.WcfContract
{
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        IncludeExceptionDetailInFaults = true)]
    public class IpcCheckerWcfContractHost : IIpcCheckerWcfContractHost
    {
        public void Finish()
        {
            Log.Info("Received Finish");
            _waitForIncomingCallTaskCompletionSource.TryComplete();
        }

        /// <summary>
        /// Nothing in this class completes the task except Finish, so a caller awaiting it needs
        /// its own timeout or cancellation.
        /// </summary>
        public Task WaitForIncomingCallTask => _waitForIncomingCallTaskCompletionSource.Task;
        private readonly TaskCompletionSource _waitForIncomingCallTaskCompletionSource = new TaskCompletionSource();
        private static readonly ILog Log = LogManager.GetLogger<IpcCheckerWcfContractHost>();
    }
}
