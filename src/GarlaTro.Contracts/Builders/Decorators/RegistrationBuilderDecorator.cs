using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Builders.Decorators
{
    /// <summary>
    /// Registration builder decorator. This builder can be used to define metadata
    /// for a specific prerequisite registration type. Can be used for own
    /// prerequisite registration types.
    /// </summary>
    /// <typeparam name="TPrerequisite">The type of the tprerequisite.</typeparam>
    /// <seealso cref="GarlaTro.Contracts.Builders.BasePrerequisiteBuilder{RegistrationBuilderDecorator{TPrerequisite}, TPrerequisite}"/>
    /// <seealso cref="GarlaTro.Contracts.Builders.IRegistrationBuilder"/>
    public sealed class RegistrationBuilderDecorator<TPrerequisite>
        : BasePrerequisiteBuilder<RegistrationBuilderDecorator<TPrerequisite>, TPrerequisite>, IRegistrationBuilder
    {
        private readonly IRegistrationBuilder _builder;
        private readonly Func<IRegistrationBuilder, BaseMetadata> _metadataFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationBuilderDecorator{TPrerequisite}" />
        /// class.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public RegistrationBuilderDecorator(IRegistrationBuilder builder)
            : this(builder, DefaultMetadataFunc)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationBuilderDecorator{TPrerequisite}" />
        /// class.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="metadataFunc">The metadata function.</param>
        public RegistrationBuilderDecorator(
            IRegistrationBuilder builder,
            Func<IRegistrationBuilder, BaseMetadata> metadataFunc)
            : base(builder.MetadataBuilder)
        {
            // The base constructor call dereferences builder before this guard, so a null builder
            // throws NullReferenceException first.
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
            // With the default function this simply builds the wrapped builder.
            return _metadataFunc(_builder);
        }

        /// <summary>
        /// This is the default used by the single-argument constructor. It builds the wrapped
        /// builder unchanged.
        /// </summary>
        private static readonly Func<IRegistrationBuilder, BaseMetadata> DefaultMetadataFunc = builder => builder.Build();
    }
}
