namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Type of the application declared in metadata
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Desktop application
        /// </summary>
        DesktopApp,
        /// <summary>
        /// Windows service to run on user's desktop
        /// </summary>
        DesktopService,
        /// <summary>
        /// Windows service to be run under server account
        /// </summary>
        BackendService
    }
}
