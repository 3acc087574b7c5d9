namespace BrariVan.Shell.Contracts.Modularity
{
    /// <summary>
    /// Defines the current state of the module.
    /// </summary>
	public enum ModuleState 
    {
        /// <summary>
        /// The module is not initialized yet.
        /// </summary>
        NotStarted,
        /// <summary>
        /// The module is loading type information.
        /// </summary>
        LoadingTypes,
        /// <summary>
        /// The module is ready for initialization.
        /// </summary>
        ReadyForInitialization,
        /// <summary>
        /// The module is being initialized.
        /// </summary>
        Initializing,
        /// <summary>
        /// The module has been initialized.
        /// </summary>
        Initialized
    }
}
