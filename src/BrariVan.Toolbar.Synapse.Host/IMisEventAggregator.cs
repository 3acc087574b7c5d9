/*
 * Takes one completed request at a time, described by its type, action, source and target
 * instances, result and elapsed time, and can flush what it has gathered.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal interface IMisEventAggregator
    {
        void OnNext(RequestType requestType, IActionReference action, IApplicationInstanceReference source, string sourceAppInstanceId,
            IApplicationInstanceReference target, string targetAppInstanceId, RequestExecutionResult result, TimeSpan elapsedTime);

        /// <summary>
        /// Completes when the gathered events have been flushed.
        /// </summary>
        Task Flush();
    }

}
