namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Defines the types of checks the inactivity provider can perform.
    /// </summary>
    public enum InactivityActionType
    {
        /// <summary>
        /// The application should be locked.
        /// </summary>
        Lock,

        /// <summary>
        /// The application should be unlocked.
        /// </summary>
        Unlock,

        /// <summary>
        /// The activation was canceled.
        /// </summary>
        ActivationCanceled
    }
}
