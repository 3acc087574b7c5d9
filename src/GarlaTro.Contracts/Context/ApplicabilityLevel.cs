namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Defines the level of applicability.
    /// </summary>
    public enum ApplicabilityLevel
    {
        /// <summary>
        /// The metadata context is not applicable, it's ignored.
        /// </summary>
        None,

        /// <summary>
        /// The metadata context is applicable at the scope of whole application.
        /// </summary>
        Application,

        /// <summary>
        /// The metadata context is applicable at a scope of a whole module.
        /// </summary>
        Module,

        /// <summary>
        /// The applicable for a specific pre-requisite.
        /// </summary>
        Provider
    }
}
