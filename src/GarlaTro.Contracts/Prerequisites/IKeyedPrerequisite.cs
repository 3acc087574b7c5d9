namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Provides strong type and non-typed access to key a prerequisite.
    /// </summary>
    public interface IKeyedPrerequisite : IPrerequisite
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        object Key { get; }
    }
}
