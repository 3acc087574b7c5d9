using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// A provider interface which retrieves notifications based for inactivity measured in time without using the system API.
    /// </summary>
    public interface IMagnetoInactivityServiceProvider
    {
        /// <summary>
        /// Retrieves a stream of Magneto notifications.
        /// </summary>
        IObservable<MagnetoInactivityEvent> GetInactivityStreaming();

        /// <summary>
        /// Activates an Magneto application that is currently locked due to inactivity.
        /// </summary>
        /// <param name="entryPointInstanceId">The entry point instance id.</param>
        /// <returns>A task that represents the asynchronous activation of the locked app.</returns>
        Task ActivateLockedApp(string entryPointInstanceId);
    }
}
