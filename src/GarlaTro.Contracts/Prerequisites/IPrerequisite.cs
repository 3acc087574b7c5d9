namespace GarlaTro.Contracts.Prerequisites
{
    using System;

    /// <summary>
    /// Defines the prerequisite interface
    /// </summary>
    public interface IPrerequisite : IEquatable<IPrerequisite>
    {
        /// <summary>
        /// Gets the type of the prerequisite.
        /// </summary>
        /// <value>
        /// The type of the prerequisite.
        /// </value>
        Type PrerequisiteType { get; }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        PrerequisiteOptions Options { get; }

        /// <summary>
        /// Converts this instance to provider key.
        /// </summary>
        /// <returns>The <see cref="IPrerequisite"/>.</returns>
        IPrerequisite ToProviderKey();

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        void Accept(IPrerequisiteVisitor visitor);
    }
}
