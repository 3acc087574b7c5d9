/*
 * Builds metadata for an open generic type, such as IRepo<> implemented by Repo<>. A provider
 * created at resolve time closes the generic type. The builder records what it provides, optional
 * per-parameter overrides, a factory flag and an optional scheduler. Build reads the parameters of
 * the implementation's registration constructor to work out which prerequisites must be pulled. It
 * then hands a callback to the metadata, and that callback creates a
 * GenericRegistrationPrerequisiteProvider or a FactoryGenericRegistrationPrerequisiteProvider. The
 * provider receives the repository, the implementation type, the overrides and the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Contracts.Builders.RegistrationInstanceBuilders;
using System.Threading.Tasks;

namespace GarlaTro.Contracts.Builders
{
    public class GenericRegistrationBuilder : BasePrerequisiteBuilder, IPrerequisiteBuilder<GenericRegistrationBuilder>
    {
        private readonly Type _genericType;
        private readonly Type _genericTypeImplementation;
        /// <summary>
        /// Overrides are keyed by parameter type, or by parameter type plus name. Setting the same
        /// key again replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<ParameterDependencyKey, IParameterDependency> _parameterDependencies = new Dictionary<ParameterDependencyKey, IParameterDependency>();
        /// <summary>
        /// Set by AsFactory. When true, Build's callback creates the factory variant of the
        /// provider.
        /// </summary>
        private Boolean _isFactory;
        /// <summary>
        /// Null until WithScheduler is called. A null scheduler is passed on to the provider as
        /// null.
        /// </summary>
        private Prerequisite<TaskScheduler> _schedulerPrerequisite;

        public GenericRegistrationBuilder(Type genericType, Type genericTypeImplementation) : base(new PrerequisiteProviderMetadataBuilder())
        {
            Guard.ArgumentIsNotNull(genericType, "genericType");
            Guard.ArgumentIsNotNull(genericTypeImplementation, "genericTypeImplementation");

            Guard.IsTrue(genericType.IsGenericTypeDefinition);
            Guard.IsTrue(genericTypeImplementation.IsGenericTypeDefinition);

            // Both arguments must be open generic definitions, and the implementation must be
            // generically assignable to the service type.
            Guard.IsTrue(BaseGenericRegistrationPrerequisiteProvider.IsGenericAssignableFrom(genericType, genericTypeImplementation));

            _genericType = genericType;
            _genericTypeImplementation = genericTypeImplementation;

            // The open service type is the default provided prerequisite, and the Handles
            // overloads below add to it.
            MetadataBuilder.WithDefaultProvidedPrerequisite(new GenericProviderPrerequisite(genericType));
        }

        public GenericRegistrationBuilder WithDependencyOverride<T>(Prerequisite<T> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            ParameterDependencyKey key = new ParameterDependencyKey(typeof(T));

            // The indexer overwrites, so a second override for the same type replaces the first
            // one.
            _parameterDependencies[key] = new PrerequisiteParameterDependency<T>(prerequisite);

            return GetBuilder();
        }

        public GenericRegistrationBuilder WithDependencyOverride<T>(Prerequisite<T> prerequisite, String parameterName)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            Guard.ArgumentIsNotEmpty(parameterName, "parameterName");

            // A named key only matches a constructor parameter with both this type and this name.
            // GetParameterDependency checks the named key before the type-only one.
            ParameterDependencyKey key = new ParameterDependencyKey(typeof(T), parameterName);

            _parameterDependencies[key] = new PrerequisiteParameterDependency<T>(prerequisite);

            return GetBuilder();
        }

        public GenericRegistrationBuilder WithDependencyValue<T>(T value)
        {
            ParameterDependencyKey key = new ParameterDependencyKey(typeof(T));

            // The value is held in a value dependency rather than a prerequisite. It therefore
            // only becomes a required prerequisite if that dependency reports one in Build.
            _parameterDependencies[key] = new ValueParameterDependency<T>(value);

            return GetBuilder();
        }

        public GenericRegistrationBuilder WithDependencyValue<T>(T value, String parameterName)
        {
            Guard.ArgumentIsNotEmpty(parameterName, "parameterName");

            ParameterDependencyKey key = new ParameterDependencyKey(typeof(T), parameterName);

            _parameterDependencies[key] = new ValueParameterDependency<T>(value);

            return GetBuilder();
        }

        public GenericRegistrationBuilder Handles<TKey>(TKey key)
        {
            MetadataBuilder.WithProvidedPrerequisite(new KeyedGenericProviderPrerequisite<TKey>(_genericType, key));

            return GetBuilder();
        }

        public GenericRegistrationBuilder Handles()
        {
            MetadataBuilder.WithProvidedPrerequisite(new GenericProviderPrerequisite(_genericType));

            return GetBuilder();
        }

        public GenericRegistrationBuilder HandlesMultiple<TKey>(TKey key)
        {
            MetadataBuilder.WithProvidedPrerequisite(new KeyedGenericProviderPrerequisite<TKey>(_genericType, key, PrerequisiteOptions.Multiple));

            return GetBuilder();
        }

        public GenericRegistrationBuilder HandlesMultiple()
        {
            MetadataBuilder.WithProvidedPrerequisite(new GenericProviderPrerequisite(_genericType, PrerequisiteOptions.Multiple));

            return GetBuilder();
        }

        public GenericRegistrationBuilder WithScheduler(Prerequisite<TaskScheduler> schedulerPrerequisite)
        {
            Guard.ArgumentIsNotNull(schedulerPrerequisite, "schedulerPrerequisite");

            // The scheduler is recorded on the metadata and also kept locally, because the
            // instance callback resolves it from the context.
            MetadataBuilder.WithScheduler(schedulerPrerequisite);

            _schedulerPrerequisite = schedulerPrerequisite;

            return this;
        }

        public GenericRegistrationBuilder AsFactory()
        {
            _isFactory = true;

            return GetBuilder();
        }

        public GenericRegistrationBuilder GetBuilder()
        {
            return this;
        }

        public override BaseMetadata Build()
        {
            // Only the constructor chosen by RegistrationConstructorAttribute is read. Its
            // parameters decide what must be resolved before the provider can build instances.
            ParameterInfo[] parameters = RegistrationConstructorAttribute.GetConstructorInfo(_genericTypeImplementation).GetParameters();
            List<RequiredPrerequisite> prerequisites = new List<RequiredPrerequisite>(parameters.Length + 1);

            // The repository is always the first requirement, using the push model.
            // CreatePrerequisiteProvider gets it from the context. The capacity of
            // parameters.Length + 1 allows for this extra entry.
            prerequisites.Add(new RequiredPrerequisite(new Prerequisite<IPrerequisiteRepository>(), RequiredPrerequisiteOptions.PushModel));

            for (Int32 index = 0; index < parameters.Length; index++)
            {
                ParameterInfo parameter = parameters[index];

                // Only dependencies that report a prerequisite become pull-model requirements.
                // Parameters whose dependency reports none add nothing to the list.
                if (GetParameterDependency(parameter).TryGetPrerequisite(out BasePrerequisite prerequisite))
                {
                    prerequisites.Add(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PullModel));
                }
            }

            // The overrides are copied so that later WithDependency calls on this builder do not
            // change what already-built metadata passes to its providers.
            Dictionary<ParameterDependencyKey, IParameterDependency> parameterDependencies = new Dictionary<ParameterDependencyKey, IParameterDependency>(_parameterDependencies);

            // Instance type, requirements and the callback are set on the result of Clone()
            // instead of directly on this builder's MetadataBuilder.
            return MetadataBuilder.Clone()
                                    .WithInstanceType(_genericTypeImplementation)
                                    .WithRequiredPrerequisites(prerequisites)
                                    .WithInstance(context => CreatePrerequisiteProvider(_genericTypeImplementation, (IPrerequisiteCallbackContext)context, parameterDependencies, _isFactory, _schedulerPrerequisite))
                                    .Build();
        }

        private static IPrerequisiteProvider<Object> CreatePrerequisiteProvider(Type implementationType,
                                                                                IPrerequisiteCallbackContext context,
                                                                                IDictionary<ParameterDependencyKey, IParameterDependency> parameterDependencies,
                                                                                Boolean isFactory,
                                                                                Prerequisite<TaskScheduler> schedulerPrerequisite)
        {
            // The scheduler is resolved from the callback context only when one was configured.
            // Otherwise the provider gets null.
            TaskScheduler scheduler = schedulerPrerequisite == null ? null : context.Get(schedulerPrerequisite);

            // Both branches pass the same repository, type, overrides and scheduler. Only the
            // provider class differs.
            if (isFactory)
            {
                return new FactoryGenericRegistrationPrerequisiteProvider(context.Get(new Prerequisite<IPrerequisiteRepository>()),
                                                                          implementationType,
                                                                          parameterDependencies,
                                                                          scheduler);
            }

            return new GenericRegistrationPrerequisiteProvider(context.Get(new Prerequisite<IPrerequisiteRepository>()),
                                                               implementationType,
                                                               parameterDependencies,
                                                               scheduler);
        }

        private IParameterDependency GetParameterDependency(ParameterInfo parameter)
        {
            // Lookup order is type plus name first, then type alone, then a default. For a
            // parameter "ILogger log", an override registered for (ILogger, "log") wins over one
            // registered for ILogger alone.
            ParameterDependencyKey key = new ParameterDependencyKey(parameter.ParameterType, parameter.Name);

            if (_parameterDependencies.TryGetValue(key, out IParameterDependency dependency))
            {
                return dependency;
            }

            key = new ParameterDependencyKey(parameter.ParameterType);

            if (_parameterDependencies.TryGetValue(key, out dependency))
            {
                return dependency;
            }

            // With no override, a default PrerequisiteParameterDependency is built for the
            // parameter's exact type by reflection, using its parameterless constructor.
            return (IParameterDependency)Activator.CreateInstance(typeof(PrerequisiteParameterDependency<>).MakeGenericType(parameter.ParameterType));
        }
    }
}
