/*
 * Gathers the host operations used from this host: application listing, status and launch, event
 * booking, multi-machine messaging, and preference load and save.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar;

namespace BrariVan.Toolbar.Synapse.Host
{
    interface IHostSynapseClient
    {
        Task<string[]> GetAvailableApplications();
        Task<bool> IsApplicationRunning(IsApplicationRunningRequestMessage1 message);
        Task<ApplicationLaunchResponseMessage2> StartApplication(ApplicationLaunchRequestMessage2 message);
        Task<ApplicationLaunchResponseMessage2> StartPlexusApplication(ApplicationLaunchRequestMessage2 message);
        Task BookMisEvent(string eventType, IDictionary<string, string> parameters);
        Task<bool> TrySendMultiMachineMessage(string currentBrokerId, string remoteBrokerId, byte[] data);
        /// <summary>
        /// MisEventAggregatorManager calls this with a fixed path and parses the returned string as
        /// JSON settings.
        /// </summary>
        Task<string> LoadFromPreferences(string key);
        Task SaveToPreferences(string key, string value);      
    
    }
}
