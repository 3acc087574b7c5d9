/*
 * Stands in for real application control, and every call finishes at once with a fixed answer.
 * References pass through unfiltered, every application counts as multi-machine and running, and
 * launching starts nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public sealed class ApplicationControl : IApplicationControl
    {
        #region Implementation of IApplicationControl

        /// <summary>
        /// The task is completed before it is returned, so awaiting it continues synchronously with
        /// the same sequence the caller passed in, including null.
        /// </summary>
        public Task<IEnumerable<IApplicationReference>> FilterAvailable(IEnumerable<IApplicationReference> applicationReferences)
        {
            var tcs = new TaskCompletionSource<IEnumerable<IApplicationReference>>();
            tcs.TrySetResult(applicationReferences);
            return tcs.Task;
        }

        /// <summary>
        /// Every reference is treated as multi-machine, whatever it points to.
        /// </summary>
        public bool IsMultiMachine(IApplicationReference applicationReference)
        {
            return true;
        }

        public Task<LaunchApplicationResponse> LaunchApplication(LaunchApplicationRequest launchRequest)
        {
            var tcs = new TaskCompletionSource<LaunchApplicationResponse>();
            // Each call gets a fresh Guid string, so two launches never share an id. The second
            // argument is always false here.
            tcs.TrySetResult(new LaunchApplicationResponse(Guid.NewGuid().ToString(), false));
            return tcs.Task;
        }

        public Task<ApplicationState> GetApplicationState(RunningApplicationReference appInstanceReference)
        {
            var tcs = new TaskCompletionSource<ApplicationState>();
            tcs.TrySetResult(ApplicationState.Running);
            return tcs.Task;
        }

        /// <summary>
        /// Completion reports are accepted and discarded.
        /// </summary>
        public void RequestCompleted(RequestType requestType, IActionReference action, IApplicationInstanceReference source, string sourceAppInstanceId, IApplicationInstanceReference target, RequestExecutionResult result, TimeSpan elapsedTime)
        {
            // Nothing to do here.
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Nothing to do here.
        }

        #endregion
    }
}
