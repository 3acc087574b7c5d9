/*
 * Base class for metadata providers that are filled by registration calls. A subclass's Initialize
 * calls the protected registration helpers. Each helper wraps a builder, queues it in one shared
 * list and returns it so the caller can keep configuring it fluently. GetMetadata then runs
 * Initialize, turns every queued builder into one metadata item in registration order and empties
 * the queue. Any builder queued before a GetMetadata call, wherever it was registered, is built
 * and flushed by that call.
 */
using System;
using System.Collections.Generic;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Builders.Decorators;
using GarlaTro.Contracts.Metadata;
using BrariVan.Common;

namespace GarlaTro.Contracts
{
	public abstract class BaseRegistrationMetadataProvider : IMetadataProvider
	{
		/// <summary>
		/// Builders queued since the last GetMetadata call; every registration helper appends to it
		/// through RegisterBuilder.
		/// </summary>
		private readonly List<IMetadataBuilder> _builders = new List<IMetadataBuilder>();

		protected abstract void Initialize();

        public IEnumerable<BaseMetadata> GetMetadata()
		{
			// Initialize runs on every call, so a provider queried twice registers and builds
			// afresh each time rather than reusing an earlier result.
			Initialize();

			// One metadata item per queued builder, in queue order; for example, three
			// registrations in Initialize give a list of three.
			var builders = new List<BaseMetadata>(_builders.Count);
			foreach (var builder in _builders)
				builders.Add(builder.Build());

			// Emptying the queue stops a second GetMetadata call from emitting the first call's
			// builders again; the returned list is a separate object and is unaffected.
			_builders.Clear();

			return builders;
		}

		// Singleton Registration

		protected internal RegistrationBuilderDecorator<TInterface> RegisterSingleton<TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			// The prerequisite builder maps TInterface to TImplementation, and the decorator
			// exposes it typed by TInterface for further chaining.
			return RegisterBuilder(
				new RegistrationBuilderDecorator<TInterface>(
					PrerequisiteBuilders.WithPrerequisite<TInterface, TImplementation>()));
		}

		protected internal RegistrationBuilderDecorator<TImplementation> RegisterSingleton<TImplementation>()
		{
			return RegisterBuilder(
				new RegistrationBuilderDecorator<TImplementation>(
					PrerequisiteBuilders.WithPrerequisite<TImplementation>()));
		}

		/// <summary>
		/// The parameterless delegate is adapted by discarding the callback context argument; the
		/// decorator's build callback just builds the wrapped prerequisite builder.
		/// </summary>
		protected internal PrerequisiteBuilderDecorator<T> RegisterSingleton<T>(Func<T> instanceFunc)
		{
			return RegisterBuilder(
				new PrerequisiteBuilderDecorator<T>(
					new PrerequisiteBuilder()
						.WithInstance(_ => instanceFunc()),
					builder => builder.Build()));
		}

		/// <summary>
		/// contextFunc derives a TContext from the callback context, and instanceFunc receives that
		/// value to create the instance.
		/// </summary>
		protected internal PrerequisiteBuilderDecorator<T> RegisterSingleton<TContext, T>(
			Func<IPrerequisiteCallbackContext, TContext> contextFunc, 
			Func<TContext, T> instanceFunc)
		{
			return RegisterBuilder(
				new PrerequisiteBuilderDecorator<T>(
					new PrerequisiteBuilder()
						.WithContext(contextFunc)
						.WithInstance(instanceFunc),
					builder => builder.Build()));
		}

		
		/// <summary>
		/// Differs from the matching RegisterSingleton overload only by the AsFactory call and by
		/// returning a factory decorator.
		/// </summary>
		protected internal PrerequisiteFactoryBuilderDecorator<T> Register<TContext, T>(
			Func<IPrerequisiteCallbackContext, TContext> contextFunc, 
			Func<TContext, T> instanceFunc)
		{
			return RegisterBuilder(
				new PrerequisiteFactoryBuilderDecorator<T>(
					new PrerequisiteBuilder()
						.WithContext(contextFunc)
						.WithInstance(instanceFunc)
						.AsFactory(),
				builder => builder.Build()));
		}

		protected internal PrerequisiteFactoryBuilderDecorator<T> Register<T>(Func<T> instanceFunc)
		{
			return RegisterBuilder(
				new PrerequisiteFactoryBuilderDecorator<T>(
					new PrerequisiteBuilder()
						.WithInstance(_ => instanceFunc())
						.AsFactory(),
					builder => builder.Build()));
		}
		// Factory

		protected internal RegistrationFactoryBuilderDecorator<T> Register<T>()
		{
			// The concrete type is registered as itself.
			return Register<T, T>();
		}

		protected internal RegistrationFactoryBuilderDecorator<TInterface> Register<TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			// The cast in the callback relies on the decorator handing back the
			// RegistrationBuilder it wraps; AsFactory is applied only when the metadata is built,
			// not at registration.
			var builder = new RegistrationFactoryBuilderDecorator<TInterface>(
				new RegistrationBuilder<TInterface, TImplementation>(),
				b => ((RegistrationBuilder<TInterface, TImplementation>)b).AsFactory().Build());

			return RegisterBuilder(builder);
		}

		protected internal RegistrationBuilderDecorator<IFactory<TInterface>> RegisterFactory<TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			// Each RegisterFactory overload differs only in the AsFactory arity, which matches the
			// parameter count of the exposed IFactory type; for example, TParam1 and TParam2
			// select AsFactory<TParam1, TParam2>.
			return RegisterBuilderDecorator<TInterface, TImplementation, IFactory<TInterface>>(
				builder => builder.AsFactory());
		}

		protected internal RegistrationBuilderDecorator<IFactory<TParam, TInterface>> RegisterFactory<TParam, TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			return RegisterBuilderDecorator<TInterface, TImplementation, IFactory<TParam, TInterface>>(
				builder => builder.AsFactory<TParam>());
		}

		protected internal RegistrationBuilderDecorator<IFactory<TParam1, TParam2, TInterface>> RegisterFactory<TParam1, TParam2, TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			return RegisterBuilderDecorator<TInterface, TImplementation, IFactory<TParam1, TParam2, TInterface>>(
				builder => builder.AsFactory<TParam1, TParam2>());
		}

		protected internal RegistrationBuilderDecorator<IFactory<TParam1, TParam2, TParam3, TInterface>> RegisterFactory<TParam1, TParam2, TParam3, TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			return RegisterBuilderDecorator<TInterface, TImplementation, IFactory<TParam1, TParam2, TParam3, TInterface>>(
				builder => builder.AsFactory<TParam1, TParam2, TParam3>());
		}

		protected internal RegistrationBuilderDecorator<IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>> RegisterFactory<TParam1, TParam2, TParam3, TParam4, TInterface, TImplementation>()
			where TImplementation : TInterface
		{
			return RegisterBuilderDecorator<TInterface, TImplementation, IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>>(
				builder => builder.AsFactory<TParam1, TParam2, TParam3, TParam4>());
		}

		// Factory delegate
		protected internal PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>> RegisterFactory<TParam1, TParam2, TInterface>(Func<TParam1, TParam2, TInterface> factory)
		{
			// One DelegateFactory is created here, and the instance callback returns that same
			// object each time it runs, so those resolutions share it.
			var delegateFactory = new DelegateFactory<TParam1, TParam2, TInterface>(factory);
			var builder = new PrerequisiteBuilder()
				.WithInstance(_ => delegateFactory)
				.MetadataBuilder;

			// The MetadataBuilder behind the prerequisite builder is what gets queued, wrapped so
			// the caller sees it typed as the IFactory interface.
			return RegisterBuilder(new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>>(builder));
		}

		protected internal PrerequisiteFactoryBuilderWithInstance<IFactory<TParam, TInterface>> RegisterFactory<TParam, TInterface>(Func<TParam, TInterface> factory)
		{
			var delegateFactory = new DelegateFactory<TParam, TInterface>(factory);
			var builder = new PrerequisiteBuilder()
				.WithInstance(_ => delegateFactory)
				.MetadataBuilder;
										 
			return RegisterBuilder(new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam, TInterface>>(builder));
		}

		protected internal PrerequisiteFactoryBuilderWithInstance<IFactory<TParam, TInterface>> RegisterFactory<TContext, TParam, TInterface>(Func<IPrerequisiteCallbackContext, TContext> contextFactory, Func<TContext, TParam, TInterface> factory)
		{
			// Unlike the context-free overloads, a new DelegateFactory is made for each context
			// value; it closes over the context, so each call becomes factory(context, parameter).
			Func<TContext, IFactory<TParam, TInterface>> factoryFunc = context => new DelegateFactory<TParam, TInterface>(
				parameter => factory(context, parameter));

			var builder = new PrerequisiteBuilder()
				.WithContext(contextFactory)
				.WithInstance(factoryFunc)
				.MetadataBuilder;

			return RegisterBuilder(new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam, TInterface>>(builder));
		}

		protected internal PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>> RegisterFactory<TContext, TParam1, TParam2, TInterface>(Func<IPrerequisiteCallbackContext, TContext> contextFactory, Func<TContext, TParam1, TParam2, TInterface> factory)
		{
			// Two-parameter counterpart: the closure forwards both arguments after the captured
			// context.
			Func<TContext, IFactory<TParam1, TParam2, TInterface>> factoryFunc = context => new DelegateFactory<TParam1, TParam2, TInterface>(
				(parameter1, parameter2) => factory(context, parameter1, parameter2));

			var builder = new PrerequisiteBuilder()
				.WithContext(contextFactory)
				.WithInstance(factoryFunc)
				.MetadataBuilder;

			return RegisterBuilder(new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>>(builder));
		}

		// Generic type

        protected internal GenericRegistrationBuilder RegisterGeneric(Type interfaceType, Type implementationType)
		{
            // Takes Type objects rather than type arguments, so open generic definitions can be
            // passed.
            return RegisterBuilder(new GenericRegistrationBuilder(interfaceType, implementationType));
		}

		// Provider

        protected internal PrerequisiteProviderBuilderWithInstance<TProvider> RegisterProvider<TProvider>(Func<TProvider> instanceFunc)
		{
            // A null delegate is rejected at registration time rather than when the provider
            // instance is first requested.
            Guard.ArgumentIsNotNull(instanceFunc, "instanceFunc");

            return RegisterBuilder(new PrerequisiteProviderBuilder()
                .WithInstance(_ => instanceFunc())
                );
		}

        protected internal RegistrationProviderBuilder<TProvider> RegisterProvider<TProvider>()
        {
            return RegisterBuilder(new RegistrationProviderBuilder<TProvider>());
        }
        
        protected internal PrerequisiteProviderBuilderWithInstance<TProvider> RegisterProvider<TContext, TProvider>(
            Func<IPrerequisiteCallbackContext, TContext> contextFunc, 
			Func<TContext, TProvider> instanceFunc)
        {
            Guard.ArgumentIsNotNull(contextFunc, "contextFunc");
            Guard.ArgumentIsNotNull(instanceFunc, "instanceFunc");

            return RegisterBuilder(new PrerequisiteProviderBuilder()
                .WithContext(contextFunc)
				.WithInstance(instanceFunc));
        }

		// Convenience methods

		private RegistrationBuilderDecorator<TFactory> RegisterBuilderDecorator<TInterface,TImplementation,TFactory>(
			Func<RegistrationBuilder<TInterface, TImplementation>, IMetadataBuilder> buildFunc)
			where TImplementation : TInterface
		{
			// Shared by the type-based RegisterFactory overloads: wraps a fresh
			// RegistrationBuilder, applies buildFunc when the metadata is built and exposes the
			// result typed by TFactory.
			var builderFactory = new RegistrationBuilderDecorator<TFactory>(
				new RegistrationBuilder<TInterface, TImplementation>(),
				b => buildFunc((RegistrationBuilder<TInterface, TImplementation>)b).Build());

			return RegisterBuilder(builderFactory);
		}

		/// <summary>
		/// Every helper funnels through here; settings made on the returned builder after it is
		/// queued still take effect, because building only happens later in GetMetadata.
		/// </summary>
		protected TBuilder RegisterBuilder<TBuilder>(TBuilder builder)
			where TBuilder : IMetadataBuilder
		{
			Guard.ArgumentIsNotNull(builder, "builder");
			_builders.Add(builder);

			return builder;
		}
	}
}
