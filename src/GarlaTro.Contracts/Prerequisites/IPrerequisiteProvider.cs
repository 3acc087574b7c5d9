namespace GarlaTro.Contracts.Prerequisites
{
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a static provider of a prerequisite for a key.
    /// </summary>
    /// <typeparam name="TPrerequisite">The type of the prerequisite.</typeparam>
    public interface IPrerequisiteProvider<TPrerequisite> : IProvider<TPrerequisite>
    {
        /// <summary>
        /// Gets the value for the specified prerequisite.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>The prerequisite value.</returns>
        Task<TPrerequisite> GetValueAsync(IPrerequisite prerequisite);
    }
}
