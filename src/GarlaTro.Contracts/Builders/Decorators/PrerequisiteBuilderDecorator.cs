using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Builders.Decorators
{
    /// <summary>
    /// Prerequisite builder decorator. This builder can be used to define metadata
    /// for a specific prerequisite metadata type. Can be used for own prerequisite
    /// parameter types.
    /// </summary>
    /// <typeparam name="TPrerequisite">The type of the tprerequisite.</typeparam>
    /// <seealso cref="GarlaTro.Contracts.Builders.BasePrerequisiteBuilder{PrerequisiteBuilderDecorator{TPrerequisite}, TPrerequisite}"/>
    public sealed class PrerequisiteBuilderDecorator<TPrerequisite>
        : BasePrerequisiteBuilder<PrerequisiteBuilderDecorator<TPrerequisite>, TPrerequisite>
    {
        /// <summary>
        /// Metadata building is delegated to the supplied function, which receives the wrapped
        /// builder rather than this decorator.
        /// </summary>
        private readonly IPrerequisiteBuilder _builder;
        private readonly Func<IPrerequisiteBuilder, BaseMetadata> _metadataFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrerequisiteBuilderDecorator{TPrerequisite}" />
        /// class.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="metadataFunc">The metadata function.</param>
        public PrerequisiteBuilderDecorator(
            IPrerequisiteBuilder builder,
            Func<IPrerequisiteBuilder, BaseMetadata> metadataFunc)
            : base(builder.MetadataBuilder)
        {
            // base(builder.MetadataBuilder) dereferences builder before this guard runs, so a null
            // builder throws NullReferenceException rather than the guard's exception.
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(metadataFunc, nameof(metadataFunc));

            _builder = builder;
            _metadataFunc = metadataFunc;
        }

        /// <inheritdoc/>
        public override BaseMetadata Build()
        {
            // What is built depends entirely on metadataFunc. Settings made through this decorator
            // take effect only through the shared MetadataBuilder.
            return _metadataFunc(_builder);
        }
    }
}
