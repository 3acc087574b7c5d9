using BrariVan.Common;
using GarlaTro.Contracts.Builders;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// The options of PrerequisiteBuilderExtensions for registrations whose instance is a provider.
    /// </summary>
    public static class PrerequisiteProviderBuilderExtensions
    {
        /// <summary>
        /// The provider instance is disposed with the repository that made it.
        /// </summary>
        public static TBuilder WithDisposingInstance<TBuilder, T>(this IPrerequisiteProviderBuilder<TBuilder, T> builder)
            where TBuilder : IPrerequisiteBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            builder.MetadataBuilder.WithDisposingInstance();

            return builder.GetBuilder();
        }
    }
}
