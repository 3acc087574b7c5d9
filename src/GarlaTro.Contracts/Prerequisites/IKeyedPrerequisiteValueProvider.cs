namespace GarlaTro.Contracts.Prerequisites
{
    using System.Threading.Tasks;

    /// <summary>
    /// Keyed prerequisite provider interface, this allows a static way for ISVs to create meta data
    /// and pass it off to the QOS Host.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
    public interface IKeyedPrerequisiteValueProvider<in TKey, TPrerequisite>
        : IPrerequisiteValueProvider<TPrerequisite>
    {
        /// <summary>
        /// Gets the value for the specified key.
        /// </summary>
        /// <param name="key">The prerequisite.</param>
        /// <returns>The prerequisite value.</returns>
        TPrerequisite Get(TKey key);

        /// <summary>
        /// Gets the value for the specified key.
        /// </summary>
        /// <param name="key">The prerequisite.</param>
        /// <returns>The prerequisite value.</returns>
        Task<TPrerequisite> GetAsync(TKey key);
    }
}
