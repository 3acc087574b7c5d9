namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// A builder of prerequisite provider metadata, seen without its concrete type.
    /// </summary>
    public interface IPrerequisiteBuilder : IMetadataBuilder, IPrerequisiteProviderMetadataBuilderContainer
    {
    }

    /// <summary>
    /// A fluent prerequisite builder whose instance is of type TPrerequisite.
    /// </summary>
    public interface IPrerequisiteBuilder<out TBuilder, TPrerequisite> : IPrerequisiteBuilder<TBuilder>
        where TBuilder : IPrerequisiteBuilder
    {
    }

    /// <summary>
    /// A fluent prerequisite builder whose instance is a provider of type T.
    /// </summary>
    public interface IPrerequisiteProviderBuilder<out TBuilder, T> : IPrerequisiteBuilder<TBuilder>
        where TBuilder : IPrerequisiteBuilder
    {
    }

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
