namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Non-async implementation of <see cref="IPrerequisiteProvider{TPrerequisite}"/>.
    /// </summary>
    /// <typeparam name="TPrerequisite">The prerequisite type.</typeparam>
    public interface ISyncPrerequisiteProvider<out TPrerequisite> : IProvider<TPrerequisite>
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The prerequisite value.</returns>
        TPrerequisite GetValue(IPrerequisite prerequisite);
    }
}
