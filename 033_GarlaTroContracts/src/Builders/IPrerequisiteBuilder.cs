namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Provides a prerequisite builder accessable by its public interface.
    /// </summary>
    /// <typeparam name="TBuilder">
    /// The type of the builder.
    /// </typeparam>
    public interface IPrerequisiteBuilder<out TBuilder>
        : IPrerequisiteBuilder
        where TBuilder : IPrerequisiteBuilder
    {
        /// <summary>
        /// Gets the builder object itself.
        /// </summary>
        TBuilder GetBuilder();
    }
}
