namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Prerequisite with a strong type.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    public interface IKeyedPrerequisite<out TKey> : IKeyedPrerequisite
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        new TKey Key { get; }
    }
}
