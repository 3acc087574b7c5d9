namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a defined fault type.
    /// </summary>
    internal enum FaultType
    {
        /// <summary>
        /// This state is for internal error unrelated with
        /// user application logic. See stack trace.
        /// </summary>
        InternalError = 1,
        /// <summary>
        /// The target could not be resolved or started.
        /// </summary>
        RequestTargetUnavailable = 2,
        /// <summary>
        /// This state represents the case where the connection is available but there are no more connections to the machine
        /// </summary>
        TargetDisconnected = 3,
        /// <summary>
        /// The target did not answer within the action's timeout.
        /// </summary>
        TargetTimeout = 4
    }
}
