namespace BrariVan.Shell.Contracts.Modularity
{
    /// <summary>
    /// Defines how a module should be initialized.
    /// <see cref="InitializationMode"/>
    /// </summary>
    public enum InitializationMode
    {
        /// <summary>
        /// The module is initialized when it's discovered in the container.
        /// </summary>
        WhenAvailable,

        /// <summary>
        /// The module will be initialized only when demanded to. 
        /// </summary>
        OnDemand
    }
}
