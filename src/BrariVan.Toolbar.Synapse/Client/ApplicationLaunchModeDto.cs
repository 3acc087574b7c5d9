namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Describes the available launch modes for applications.
    /// </summary>
    public enum ApplicationLaunchModeDto
    {
        /// <summary>
        /// The default mode.
        /// </summary>
        Default,

        /// <summary>
        /// The single instance mode
        /// </summary>
        SingleInstance,

        /// <summary>
        /// The multi instance mode
        /// </summary>
        MultiInstance
    }
}
