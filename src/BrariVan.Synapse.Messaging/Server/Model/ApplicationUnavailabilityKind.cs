namespace BrariVan.Synapse.Messaging.Server.Model
{
    /// <summary>
    /// Reasons a routing target cannot be reached, used to choose the fault reported back to the
    /// caller.
    /// </summary>
    internal enum ApplicationUnavailabilityKind
    {
        /// <summary>
        /// Denotes a condition when an application reference requires
        /// an on-demand launch that is not possible.
        /// </summary>
        LaunchFailed,

        /// <summary>
        /// Denotes a condition when an application instance reference cannot
        /// be mapped to a live connection.
        /// </summary>
        OnlineInstanceUnavailable
    }
}
