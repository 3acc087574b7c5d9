namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Defines the key types of an ApplicabilityContext.
    /// </summary>
    public enum ApplicabilityContextKeyType
    {
        /// <summary>
        /// The applicable scope is defined by its related scope metadata.
        /// </summary>
        Scope,

        /// <summary>
        /// The applicable scope is defined by an explicit name.
        /// </summary>
        Named,

        /// <summary>
        /// The applicable scope is defined by a pre-requisite, which is
        /// a required pre-requisite of the current pre-requisite.
        /// </summary>
        Required
    }
}
