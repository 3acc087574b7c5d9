/*
 * Refreshes Synapse configuration by asking the configuration loader to load it, unless the
 * command line asked to keep the local Synapse metadata. It reports a fixed five-minute frequency
 * to the scheduler.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse
{
    using System;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Foundation.Configuration;
    using BrariVan.Toolbar.Foundation.Scheduler;
    using global::Common.Logging;

    internal sealed class LoadSynapseConfigurationJob : IJob
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadSynapseConfigurationJob>();
        private readonly ISynapseConfigurationLoader _configurationLoader;
        private readonly ICommandLineArguments _commandLineArguments;

        public LoadSynapseConfigurationJob(ISynapseConfigurationLoader configurationLoader, ICommandLineArguments commandLineArguments)
        {
            _configurationLoader = configurationLoader;
            _commandLineArguments = commandLineArguments;
        }

        public async Task Job()
        {
            // With the local-metadata switch on, every run returns at once, so the files already
            // on disk are never overwritten by this job.
            if (_commandLineArguments.UseLocalSynapseMetadata)
            {
                Log.Debug("Skipping re-loading of Synapse metadata from server because argument /UseLocalSynapseMetadata specified");
                return;
            }

            await _configurationLoader.Load();
        }

        /// <summary>
        /// The interval is a constant, so the already-completed task only adapts it to the
        /// asynchronous interface.
        /// </summary>
        public async Task<TimeSpan> GetFrequency()
        {
            return await Task.FromResult(TimeSpan.FromMinutes(5));
        }
    }
}
