namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Describes the stages of a bundle restart.
    /// </summary>
    public enum BundleRestartStage
    {
        /// <summary>
        /// The layout was saved.
        /// </summary>
        LayoutSaved,

        /// <summary>
        /// The bundle was shut down.
        /// </summary>
        Shutdown,

        /// <summary>
        /// The layout is being loaded.
        /// </summary>
        LoadingLayout,

        /// <summary>
        /// The layout was loaded.
        /// </summary>
        LayoutLoaded
    }
}
