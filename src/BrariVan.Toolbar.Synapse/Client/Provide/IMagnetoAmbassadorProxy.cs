using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// The MagnetoAmbassadorProxy is used to send Magneto commands to a specific ambassador instance.
    /// It is craeted when a remote ambassador identifies itself as available.
    /// </summary>
    public interface IMagnetoAmbassadorProxy
    {
        /// <summary>
        /// Launches the entry point.
        /// </summary>
        /// <param name="entryPointKey">The entry point key.</param>
        /// <param name="entryPointInstanceId">The entry point instance identifier.</param>
        /// <param name="serializdInnerState">State of the serializd inner.</param>
        Task LaunchEntryPoint(string entryPointKey, string entryPointInstanceId, string serializdInnerState);

        /// <summary>
        /// Used to command the destination control to bring the specified component to front.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        Task BringToFront(string componentId);

        /// <summary>
        /// Sends a command to the related bundle ambassador to technical dispose itself.
        /// In response to that the bundle ambassador will immediatelly return its layout (via an
        /// outgoing call) and shutdown all remote Magneto apps in a specified timeout interval.
        /// </summary>
        Task Shutdown();

        /// <summary>
        /// Sets the ambassador layouts which will be deployed across bundle instances.
        /// </summary>
        /// <param name="componentLayouts">The component layouts.</param>
        Task SetAmbassadorLayouts(string[] componentLayouts);
    }
}
