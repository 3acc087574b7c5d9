using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.Decorators
{
    /// <summary>
    /// Registration builder decorator. This builder can be used to define metadata
    /// for a specific prerequisite registration with a factory pre-requisite type.
    /// Can be used for own prerequisite registration types.
    /// </summary>
    /// <typeparam name="TPrerequisite">The type of the tprerequisite.</typeparam>
    /// <seealso cref="GarlaTro.Contracts.Builders.BasePrerequisiteBuilder{RegistrationFactoryBuilderDecorator{TPrerequisite}, TPrerequisite}"/>
    /// <seealso cref="GarlaTro.Contracts.Builders.IRegistrationBuilder"/>
    public sealed class RegistrationFactoryBuilderDecorator<TPrerequisite>
        : BasePrerequisiteBuilder<RegistrationFactoryBuilderDecorator<TPrerequisite>, TPrerequisite>, IRegistrationBuilder
    {
        private readonly IRegistrationBuilder _builder;
        private readonly Func<IRegistrationBuilder, BaseMetadata> _metadataFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationFactoryBuilderDecorator{TPrerequisite}" />
        /// class.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="metadataFunc">The metadata function.</param>
        public RegistrationFactoryBuilderDecorator(
            IRegistrationBuilder builder,
            Func<IRegistrationBuilder, BaseMetadata> metadataFunc)
            : base(builder.MetadataBuilder)
        {
            // builder.MetadataBuilder is already read in the base call, so a null builder fails
            // there before this guard.
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(metadataFunc, nameof(metadataFunc));

            _builder = builder;
            _metadataFunc = metadataFunc;
        }

        /// <inheritdoc/>
        public IRegistrationInstanceBuilder RegistrationInstanceBuilder => _builder.RegistrationInstanceBuilder;

        /// <inheritdoc/>
        public override BaseMetadata Build()
        {
            // The result comes from metadataFunc. The wrapped builder is not built unless that
            // function builds it.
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
        public RegistrationFactoryBuilderDecorator<TPrerequisite> Handles(
            Prerequisite<IFactory<TPrerequisite>> prerequisite)
        {
            // Registers IFactory<TPrerequisite> as provided, meaning the registration supplies a
            // factory rather than a single value.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // The shared metadata builder is modified, so the wrapped builder sees this provided
            // prerequisite too.
            MetadataBuilder
                .WithProvidedPrerequisite(prerequisite);

            return this;
        }
    }
}
