using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.Decorators
{
    /// <summary>
    /// Prerequisite builder decorator. This builder can be used to define metadata
    /// for a prerequisites metadata with a factory pre-requisite type. Can be used for own prerequisite
    /// parameter types.
    /// </summary>
    /// <typeparam name="TPrerequisite">The type of the tprerequisite.</typeparam>
    /// <seealso cref="GarlaTro.Contracts.Builders.BasePrerequisiteBuilder{PrerequisiteFactoryBuilderDecorator{TPrerequisite}, TPrerequisite}"/>
    public sealed class PrerequisiteFactoryBuilderDecorator<TPrerequisite>
        : BasePrerequisiteBuilder<PrerequisiteFactoryBuilderDecorator<TPrerequisite>, TPrerequisite>
    {
        private readonly IPrerequisiteBuilder _builder;
        private readonly Func<IPrerequisiteBuilder, BaseMetadata> _metadataFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrerequisiteFactoryBuilderDecorator{TPrerequisite}" />
        /// class.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="metadataFunc">The metadata function.</param>
        public PrerequisiteFactoryBuilderDecorator(
            IPrerequisiteBuilder builder,
            Func<IPrerequisiteBuilder, BaseMetadata> metadataFunc)
            : base(builder.MetadataBuilder)
        {
            // The base call reads builder.MetadataBuilder first, so a null builder fails there
            // before this guard runs.
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(metadataFunc, nameof(metadataFunc));

            _builder = builder;
            _metadataFunc = metadataFunc;
        }

        /// <inheritdoc/>
        public override BaseMetadata Build()
        {
            // Delegates to metadataFunc with the wrapped builder, so this decorator's own state is
            // not consulted beyond the shared metadata builder.
            return _metadataFunc(_builder);
        }

        /// <summary>
        /// Defines the provided prerequisite;
        /// 
        /// This is a convenience method to define a default provided prerequisite for pre-requisites,
        /// which are provided by a factory function.
        /// </summary>
        /// <param name="prerequisite">Type of the prerequisite.</param>
        /// <returns>
        /// The instance of this prerequisite builder instance.
        /// </returns>
        public PrerequisiteFactoryBuilderDecorator<TPrerequisite> Handles(
            Prerequisite<IFactory<TPrerequisite>> prerequisite)
        {
            // The provided prerequisite has the factory type IFactory<TPrerequisite>, not
            // TPrerequisite itself, so consumers receive a factory for the value.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // The shared metadata builder is written to, so the change is visible to the wrapped
            // builder as well.
            MetadataBuilder
                .WithProvidedPrerequisite(prerequisite);

            return this;
        }
    }
}
