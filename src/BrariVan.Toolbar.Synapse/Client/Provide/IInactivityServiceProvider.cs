namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A provider interface which retrieves notifications based for inactivity measured in time without using the system API.
    /// </summary>
    public interface IInactivityServiceProvider
    {
        /// <summary>
        /// Retrieves a stream of notifications.
        /// </summary>
        /// <param name="processId">The process of the application to monitor.</param>
        /// <returns>An observable sequence of inactivity notifications.</returns>
        IObservable<InactivityActionType> GetInactivityStreaming(int processId);

        /// <summary>
        /// Activates an application that is currently locked due to inactivity.
        /// </summary>
        /// <param name="processId">The application process id.</param>
        /// <returns>A task that represents the asynchronous activation of the locked app.</returns>
        Task ActivateLockedApp(int processId);

        /// <summary>
        /// An <see cref="IInactivityServiceProvider"/> to find processes by <see cref="ApplicationInstanceReference"/> and use the other methods.
        /// </summary>
        IObservable<InactivityActionType> GetInactivityStreaming(string entryPointInstanceId);

        /// <summary>
        /// An <see cref="IInactivityServiceProvider"/> to find processes by <see cref="ApplicationInstanceReference"/> and use the other methods.
        /// </summary>
        Task ActivateLockedApp(string entryPointInstanceId);
    }
}
