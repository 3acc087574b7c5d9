namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Non-async implementation of <see cref="IKeyedPrerequisiteProvider{TKey, TPrerequisite}"/>.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TPrerequisite">The prerequisite type.</typeparam>
    public interface ISyncKeyedPrerequisiteProvider<in TKey, out TPrerequisite>
        : IKeyedProvider<TKey, TPrerequisite>
        , IProvider<TPrerequisite>
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The prerequisite value.</returns>
        TPrerequisite GetValue(IKeyedPrerequisite<TKey> prerequisite);
    }
}
