/*
 * Fluent extension methods that configure a prerequisite provider or registration by passing each
 * argument to the builder's MetadataBuilder or RegistrationInstanceBuilder and returning a builder
 * so calls can be chained. The methods keep no state of their own; everything they record lives in
 * the builder's metadata. Methods constrained directly on TBuilder return the same instance they
 * were given. Methods that extend IPrerequisiteProviderBuilder or IPrerequisiteBuilder return
 * builder.GetBuilder(), which recovers the concrete builder type from the interface. The Handles
 * overloads are chosen by the builder's second type argument (IProvider<T>, IKeyedProvider<TKey,
 * T> or T itself), so a prerequisite whose type does not fit the provider's product does not
 * compile.
 */
using BrariVan.Common;
using System.Threading.Tasks;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    public static class PrerequisiteBuilderExtensions
    {
        /// <summary>
        /// Returns the argument itself typed as TBuilder, so a chain keeps the caller's concrete
        /// builder type without needing GetBuilder.
        /// </summary>
        public static TBuilder Requires<TBuilder>(this TBuilder builder, BasePrerequisiteExpression expression)
            where TBuilder : IPrerequisiteProviderMetadataBuilderContainer
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(expression, nameof(expression));

            builder.MetadataBuilder.Requires(expression);

            return builder;
        }

        /// <summary>
        /// Records which scheduler prerequisite the provider uses; the TaskScheduler type argument
        /// pins it to schedulers at compile time.
        /// </summary>
        public static TBuilder WithScheduler<TBuilder>(this TBuilder builder, Prerequisite<TaskScheduler> schedulerPrerequisite)
            where TBuilder : IPrerequisiteProviderMetadataBuilderContainer
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(schedulerPrerequisite, nameof(schedulerPrerequisite));

            builder.MetadataBuilder.WithScheduler(schedulerPrerequisite);

            return builder;
        }

        /// <summary>
        /// Unlike Handles, this overload says the provider hands out the instance of T itself
        /// rather than an IProvider of T, under a prerequisite of T or of a type T implements.
        /// </summary>
        public static TBuilder HandlesInstance<TBuilder, T, TInstance>(this IPrerequisiteProviderBuilder<TBuilder, T> builder, Prerequisite<TInstance> prerequisite )
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, T>
            where T : TInstance
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // Because of the constraint T : TInstance, a builder whose product is a concrete class
            // can be registered under a Prerequisite of an interface that class implements, and
            // that prerequisite is recorded unchanged.
            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// Installs an instance callback that returns a DelegateFactory instead of an instance, so
        /// creation is deferred until the factory is invoked, and each invocation calls
        /// instanceFactory again with the captured context. If the object produced is not a
        /// TPrerequisite, the cast fails when the factory is invoked, not here. The default context
        /// key is then set to InstanceContextKey.Empty.
        /// </summary>
        internal static IPrerequisiteProviderMetadataBuilder WithFactoryInstance<TPrerequisite>(this IPrerequisiteProviderMetadataBuilder builder)
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            return builder
                    .WithInstance((context, instanceFactory) => new DelegateFactory<TPrerequisite>(() => (TPrerequisite)instanceFactory(context)))
                    .WithDefaultContextKey(InstanceContextKey.Empty);
        }

        /// <summary>
        /// For a provider whose product is IProvider&lt;T&gt;, the caller passes
        /// Prerequisite&lt;T&gt;, the value that is provided, not
        /// Prerequisite&lt;IProvider&lt;T&gt;&gt;.
        /// </summary>
        public static TBuilder Handles<TBuilder,T>(this IPrerequisiteProviderBuilder<TBuilder, IProvider<T>> builder, Prerequisite<T> prerequisite)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, IProvider<T>>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// Same as the unkeyed IProvider&lt;T&gt; overload, but registers a keyed prerequisite so
        /// that only lookups carrying that key are handled.
        /// </summary>
        public static TBuilder Handles<TBuilder, TKey, T>(this IPrerequisiteProviderBuilder<TBuilder, IProvider<T>> builder, KeyedPrerequisite<TKey, T> prerequisite)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, IProvider<T>>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// Builds the KeyedPrerequisite from the key. The key is not guarded, so whatever value is
        /// given, null included, goes to the KeyedPrerequisite constructor.
        /// </summary>
        public static TBuilder Handles<TBuilder, TKey, T>(this IPrerequisiteProviderBuilder<TBuilder, IKeyedProvider<TKey, T>> builder, TKey key)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, IKeyedProvider<TKey, T>>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));

            builder.MetadataBuilder.WithProvidedPrerequisite(new KeyedPrerequisite<TKey, T>(key));

            return builder.GetBuilder();
        }

        /// <summary>
        /// Keyed-provider overload for a caller that already holds a KeyedPrerequisite instead of a
        /// bare key; the key and item types must match the provider's.
        /// </summary>
        public static TBuilder Handles<TBuilder, TKey, T>(this IPrerequisiteProviderBuilder<TBuilder, IKeyedProvider<TKey, T>> builder, KeyedPrerequisite<TKey, T> prerequisite)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, IKeyedProvider<TKey, T>>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            
            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// For builders whose product is T itself, as opposed to a provider of T.
        /// </summary>
        public static TBuilder Handles<TBuilder, T>(this IPrerequisiteProviderBuilder<TBuilder, T> builder, Prerequisite<T> prerequisite)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// Keyed form of the overload above, for builders that produce T directly.
        /// </summary>
        public static TBuilder Handles<TBuilder, TKey, T>(this IPrerequisiteProviderBuilder<TBuilder, T> builder, KeyedPrerequisite<TKey, T> prerequisite)
            where TBuilder : IPrerequisiteProviderBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// These overloads mirror the provider-builder ones but extend IPrerequisiteBuilder.
        /// </summary>
        public static TBuilder Handles<TBuilder, T>(this IPrerequisiteBuilder<TBuilder, T> builder, Prerequisite<T> prerequisite)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        public static TBuilder Handles<TBuilder, TKey, T>(this IPrerequisiteBuilder<TBuilder, T> builder, KeyedPrerequisite<TKey, T> prerequisite)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            
            builder.MetadataBuilder.WithProvidedPrerequisite(prerequisite);

            return builder.GetBuilder();
        }

        /// <summary>
        /// Shorthand for Handles with new KeyedPrerequisite&lt;string, T&gt;(key). The key is not
        /// guarded, so a null key reaches the constructor.
        /// </summary>
        public static TBuilder Handles<TBuilder, T>(this IPrerequisiteBuilder<TBuilder, T> builder, string key)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));

            builder.MetadataBuilder.WithProvidedPrerequisite(new KeyedPrerequisite<string, T>(key));

            return builder.GetBuilder();
        }

        /// <summary>
        /// Without a key this delegates to the metadata builder's own WithPerResolveInstance, so
        /// which context is used is decided there.
        /// </summary>
        public static TBuilder WithPerResolveInstance<TBuilder,T>(this IPrerequisiteBuilder<TBuilder, T> builder)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            builder.MetadataBuilder.WithPerResolveInstance();

            return builder.GetBuilder();
        }

        public static TBuilder WithPerResolveInstance<TBuilder, T>(this IPrerequisiteBuilder<TBuilder, T> builder, InstanceContextKey contextKey)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            // With an explicit key, the option is recorded as an InstanceResolutionMetadataContext
            // that pairs the key with PerResolveInstance.
            builder.MetadataBuilder.WithMetadataContext(new InstanceResolutionMetadataContext(contextKey, InstanceResolutionOptions.PerResolveInstance));

            return builder.GetBuilder();
        }

        public static TBuilder WithDisposingInstance<TBuilder, T>(this IPrerequisiteBuilder<TBuilder, T> builder)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            // Keyless form; the metadata builder chooses the context for disposal.
            builder.MetadataBuilder.WithDisposingInstance();

            return builder.GetBuilder();
        }

        public static TBuilder WithDisposingInstance<TBuilder, T>(this IPrerequisiteBuilder<TBuilder, T> builder, InstanceContextKey contextKey)
            where TBuilder : IPrerequisiteBuilder<TBuilder, T>
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            // The keyed form attaches a DisposalMetadataContext that carries the given context
            // key.
            builder.MetadataBuilder.WithMetadataContext(new DisposalMetadataContext(contextKey));

            return builder.GetBuilder();
        }

        /// <summary>
        /// Dependency overrides go to RegistrationInstanceBuilder, not MetadataBuilder, and T is
        /// passed on explicitly as the dependency type.
        /// </summary>
        public static TBuilder WithDependencyOverride<TBuilder, T>(this TBuilder builder, Prerequisite<T> prerequisite)
            where TBuilder : IRegistrationBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            builder.RegistrationInstanceBuilder.WithDependencyOverride<T>(prerequisite);

            return builder;
        }

        public static TBuilder WithDependencyOverride<TBuilder, T>(this TBuilder builder, Prerequisite<T> prerequisite, string parameterName)
            where TBuilder : IRegistrationBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            Guard.ArgumentIsNotEmpty(parameterName, nameof(parameterName));

            // The parameter name is passed along with the prerequisite so the override applies to
            // that named parameter.
            builder.RegistrationInstanceBuilder.WithDependencyOverride<T>(prerequisite, parameterName);

            return builder;
        }

        /// <summary>
        /// The value itself is not guarded, so null or default(T) is forwarded as is.
        /// </summary>
        public static TBuilder WithDependencyValue<TBuilder, T>(this TBuilder builder, T value)
            where TBuilder : IRegistrationBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));

            builder.RegistrationInstanceBuilder.WithDependencyValue<T>(value);

            return builder;
        }

        public static TBuilder WithDependencyValue<TBuilder, T>(this TBuilder builder, T value, string parameterName)
            where TBuilder : IRegistrationBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotEmpty(parameterName, nameof(parameterName));

            // Same as the override pair above: the named form forwards the parameter name together
            // with the value.
            builder.RegistrationInstanceBuilder.WithDependencyValue<T>(value, parameterName);

            return builder;
        }
    }
}
