namespace GarlaTro.Contracts.Prerequisites
{
    using System.Threading.Tasks;
    using GarlaTro.Contracts.Metadata;

    /// <summary>
    /// Defines interface for non-dynamic prerequisites that have a value but no prerequisite handler.
    /// </summary>
    public interface IValuePrerequisite : IPrerequisite
    {
        /// <summary>
        /// Gets the prerequisite meta data.
        /// </summary>
        /// <value>
        /// The prerequisite meta data.
        /// </value>
        PrerequisiteMetadata PrerequisiteMetadata { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The value.</returns>
        Task<object> GetValueAsync(IPrerequisiteCallbackContext context);
    }
}
