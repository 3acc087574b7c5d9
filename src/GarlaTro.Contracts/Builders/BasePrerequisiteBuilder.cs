/*
 * Fluent builders here record which prerequisites a registration provides, passing each one to a
 * shared IPrerequisiteProviderMetadataBuilder, and leave Build to subclasses. The self-referencing
 * TBuilder parameter lets every Handles call return the concrete builder, so calls chain without
 * casts. BasePrerequisiteBuilder<TBuilder, TPrerequisite> accepts a type T only when TPrerequisite
 * can be assigned to T. BasePrerequisiteProviderBuilder<TBuilder, T> is for provider instances
 * instead: it accepts a type when T is assignable to it or when T implements IProvider of it. All
 * state lives in the metadata builder held by the container base class.
 */
using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public abstract class BasePrerequisiteBuilder : BasePrerequisiteProviderMetadataBuilderContainer, IPrerequisiteBuilder
    {
        internal BasePrerequisiteBuilder(IPrerequisiteProviderMetadataBuilder metadataBuilder) : base(metadataBuilder)
        { }

        public abstract BaseMetadata Build();
    }

    public abstract class BasePrerequisiteBuilder<TBuilder, TPrerequisite> : BasePrerequisiteBuilder, IPrerequisiteBuilder<TBuilder, TPrerequisite>
        where TBuilder : BasePrerequisiteBuilder<TBuilder, TPrerequisite>
    {
        internal BasePrerequisiteBuilder(IPrerequisiteProviderMetadataBuilder metadataBuilder) : base(metadataBuilder)
        { }

        public TBuilder Handles<T>()
        {
            // Passes only when a TPrerequisite value converts to T. With TPrerequisite as String,
            // Handles<Object>() passes but Handles<Int32>() fails the guard.
            Guard.IsTrue(typeof(T).IsAssignableFrom(typeof(TPrerequisite)));

            MetadataBuilder.WithProvidedPrerequisite(new Prerequisite<T>());

            return GetBuilder();
        }

        public TBuilder Handles<T>(String key)
        {
            Guard.IsTrue(typeof(T).IsAssignableFrom(typeof(TPrerequisite)));
            Guard.ArgumentIsNotNull(key, "key");

            // The key is stored with the base type T, so the registration can be looked up by T
            // and the string together.
            MetadataBuilder.WithProvidedPrerequisite(new KeyedPrerequisite<String, T>(key));

            return GetBuilder();
        }

        public TBuilder Handles(String key)
        {
            Guard.ArgumentIsNotNull(key, "key");

            // With no type argument, the key is paired with TPrerequisite itself.
            MetadataBuilder.WithProvidedPrerequisite(new KeyedPrerequisite<String, TPrerequisite>(key));

            return GetBuilder();
        }

        /// <summary>
        /// The given prerequisite of TPrerequisite or of one of its base types is registered as is.
        /// </summary>
        public TBuilder Handles<T>(Prerequisite<T> prerequisite)
        {
            Guard.IsTrue(typeof(T).IsAssignableFrom(typeof(TPrerequisite)));
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return GetBuilder();
        }

        public TBuilder HandlesMultiple()
        {
            // PrerequisiteOptions.Multiple is the only difference from a plain registration of
            // TPrerequisite.
            MetadataBuilder.WithProvidedPrerequisite(new Prerequisite<TPrerequisite>(PrerequisiteOptions.Multiple));

            return GetBuilder();
        }

        public TBuilder HandlesMultiple<T>()
        {
            Guard.IsTrue(typeof(T).IsAssignableFrom(typeof(TPrerequisite)));

            MetadataBuilder.WithProvidedPrerequisite(new Prerequisite<T>(PrerequisiteOptions.Multiple));

            return GetBuilder();
        }

        public TBuilder GetBuilder()
        {
            // The cast holds for any subclass that names itself as TBuilder. A subclass that names
            // a different builder type gets an InvalidCastException here.
            return (TBuilder)this;
        }
    }

    public abstract class BasePrerequisiteProviderBuilder<TBuilder, T> : BasePrerequisiteBuilder, IPrerequisiteProviderBuilder<TBuilder, T>
        where TBuilder : BasePrerequisiteProviderBuilder<TBuilder, T>
    {
        internal BasePrerequisiteProviderBuilder(IPrerequisiteProviderMetadataBuilder metadataBuilder)
            : base(metadataBuilder)
        { }

        public TBuilder Handles<TPrerequisite>()
        {
            ValidateProvidedType<TPrerequisite>();

            MetadataBuilder.WithProvidedPrerequisite(new Prerequisite<TPrerequisite>());

            return GetBuilder();
        }

        public TBuilder Handles<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
        {
            ValidateProvidedType<TPrerequisite>();

            // Unlike the keyed overloads above, this does not null-check the prerequisite before
            // passing it on.
            MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return GetBuilder();
        }

        public TBuilder HandlesMultiple<TPrerequisite>()
        {
            ValidateProvidedType<TPrerequisite>();

            MetadataBuilder.WithProvidedPrerequisite(new Prerequisite<TPrerequisite>(PrerequisiteOptions.Multiple));

            return GetBuilder();
        }

        public TBuilder GetBuilder()
        {
            return (TBuilder)this;
        }

        private static void ValidateProvidedType<TProvided>()
        {
            // Accepts TProvided when the provider type T is itself a TProvided, or when T
            // implements IProvider<TProvided>. For example, a T that implements IProvider<String>
            // may register Handles<String>().
            Guard.IsTrue(typeof(TProvided).IsAssignableFrom(typeof(T)) || typeof(IProvider<TProvided>).IsAssignableFrom(typeof(T)));
        }
    }
}
