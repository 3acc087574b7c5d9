namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Issue severity
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Warning severity could be used in UI for alerting user, but all platform
        /// components should process metadata without asking
        /// </summary>
        Warning,
        /// <summary>
        /// Error severity could be used for identifying error codes which caused a
        /// runtime or metadata editor to fail with an error. Could also used in UI
        /// to alert user. 
        /// </summary>
        Error
    }
}
