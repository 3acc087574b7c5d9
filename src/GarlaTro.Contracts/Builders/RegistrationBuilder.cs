/*
 * Registers an implementation type behind an interface type by pairing the inherited metadata
 * builder with an instance factory builder that works out how to create TImplementation and which
 * prerequisites that needs. Build yields metadata whose instance comes from that factory and which
 * provides TInterface unless Handles supplied an explicit provided prerequisite. The AsFactory
 * overloads instead yield builders whose instance is a factory object; the parameterized ones
 * store each caller argument in a FactoryContext under its name before running the inner factory.
 * Every entry point works on a clone of MetadataBuilder, but the instance factory builder is
 * shared and is changed by WithParameter and Build.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;
using GarlaTro.Contracts.Builders.RegistrationInstanceBuilders;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class
        RegistrationBuilder<TInterface, TImplementation>
        : BasePrerequisiteBuilder<RegistrationBuilder<TInterface, TImplementation>, TInterface>, IRegistrationBuilder
        where TImplementation : TInterface
    {
        #region SubClass

        /// <summary>
        /// Adapts the context-taking instance factory to a one-argument factory: each Create builds
        /// a FactoryContext over the callback context captured at resolution, stores the argument
        /// under its name, and returns the created TImplementation as TInterface, which the where
        /// constraint allows.
        /// </summary>
        private sealed class ParameterizedFactory<TParam>
            : IFactory<TParam, TInterface>
        {
            /// <summary>
            /// Captured when the metadata's instance delegate created this factory; every Create
            /// call reuses it.
            /// </summary>
            private readonly IPrerequisiteCallbackContext _callbackContext;
            /// <summary>
            /// May be null when the nameless AsFactory overload was used.
            /// </summary>
            private readonly string _parameterName;
            private readonly IFactory<IFactoryContext, TImplementation> _factory;

            public ParameterizedFactory(
                IFactory<IFactoryContext, TImplementation> factory,
                IPrerequisiteCallbackContext callbackContext,
                string parameterName)
            {
                _factory = factory;
                _callbackContext = callbackContext;
                _parameterName = parameterName;
            }

            public TInterface Create(TParam param)
            {
                // A fresh context per call keeps each call's parameter value on its own object.
                var contextOfParam = new FactoryContext(_callbackContext);
                contextOfParam.SetParameterValue(_parameterName, param);

                return _factory.Create(contextOfParam);
            }
        }

        /// <summary>
        /// Two-argument form of the same adapter; the values are stored in parameter order before
        /// the inner factory runs.
        /// </summary>
        private sealed class ParameterizedFactory<TParam1, TParam2>
            : IFactory<TParam1, TParam2, TInterface>
        {
            private readonly IPrerequisiteCallbackContext _callbackContext;
            private readonly string _parameterName1;
            private readonly string _parameterName2;
            private readonly IFactory<IFactoryContext, TImplementation> _factory;

            public ParameterizedFactory(
                IFactory<IFactoryContext, TImplementation> factory,
                IPrerequisiteCallbackContext callbackContext,
                string parameterName1,
                string parameterName2)
            {
                _factory = factory;
                _callbackContext = callbackContext;
                _parameterName1 = parameterName1;
                _parameterName2 = parameterName2;
            }

            public TInterface Create(TParam1 param1, TParam2 param2)
            {
                var contextOfParam = new FactoryContext(_callbackContext);
                contextOfParam.SetParameterValue(_parameterName1, param1);
                contextOfParam.SetParameterValue(_parameterName2, param2);

                return _factory.Create(contextOfParam);
            }
        }

        /// <summary>
        /// Three-argument form of the same adapter, storing the three values in order under their
        /// captured names.
        /// </summary>
        private sealed class ParameterizedFactory<TParam1, TParam2, TParam3>
            : IFactory<TParam1, TParam2, TParam3, TInterface>
        {
            private readonly IPrerequisiteCallbackContext _callbackContext;
            private readonly string _parameterName1;
            private readonly string _parameterName2;
            private readonly string _parameterName3;
            private readonly IFactory<IFactoryContext, TImplementation> _factory;

            public ParameterizedFactory(
                IFactory<IFactoryContext, TImplementation> factory,
                IPrerequisiteCallbackContext callbackContext,
                string parameterName1,
                string parameterName2,
                string parameterName3)
            {
                _factory = factory;
                _callbackContext = callbackContext;
                _parameterName1 = parameterName1;
                _parameterName2 = parameterName2;
                _parameterName3 = parameterName3;
            }

            public TInterface Create(TParam1 param1, TParam2 param2, TParam3 param3)
            {
                var contextOfParam = new FactoryContext(_callbackContext);
                contextOfParam.SetParameterValue(_parameterName1, param1);
                contextOfParam.SetParameterValue(_parameterName2, param2);
                contextOfParam.SetParameterValue(_parameterName3, param3);

                return _factory.Create(contextOfParam);
            }
        }

        /// <summary>
        /// Four-argument form of the same adapter, storing the four values in order under their
        /// captured names.
        /// </summary>
        private sealed class ParameterizedFactory<TParam1, TParam2, TParam3, TParam4>
            : IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>
        {
            private readonly IPrerequisiteCallbackContext _callbackContext;
            private readonly string _parameterName1;
            private readonly string _parameterName2;
            private readonly string _parameterName3;
            private readonly string _parameterName4;
            private readonly IFactory<IFactoryContext, TImplementation> _factory;

            public ParameterizedFactory(
                IFactory<IFactoryContext, TImplementation> factory,
                IPrerequisiteCallbackContext callbackContext,
                string parameterName1,
                string parameterName2,
                string parameterName3,
                string parameterName4)
            {
                _factory = factory;
                _callbackContext = callbackContext;
                _parameterName1 = parameterName1;
                _parameterName2 = parameterName2;
                _parameterName3 = parameterName3;
                _parameterName4 = parameterName4;
            }

            public TInterface Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
            {
                var contextOfParam = new FactoryContext(_callbackContext);
                contextOfParam.SetParameterValue(_parameterName1, param1);
                contextOfParam.SetParameterValue(_parameterName2, param2);
                contextOfParam.SetParameterValue(_parameterName3, param3);
                contextOfParam.SetParameterValue(_parameterName4, param4);

                return _factory.Create(contextOfParam);
            }
        }

        #endregion

        /// <summary>
        /// Shared by Build and every AsFactory call; parameters registered by one AsFactory call
        /// remain registered on it afterwards.
        /// </summary>
        private readonly IRegistrationInstanceFactoryBuilder<TImplementation> _instanceFactoryBuilder;

        /// <summary>
        /// Creates a fresh metadata builder and a fresh instance factory builder for
        /// TImplementation.
        /// </summary>
        public RegistrationBuilder()
            : this(
                new PrerequisiteProviderMetadataBuilder(),
                new RegistrationInstanceFactoryBuilder<TImplementation>())
        {
        }

        /// <summary>
        /// Lets the two collaborators be supplied; the metadata builder is handed to the base
        /// constructor, and only the instance factory builder is null-checked here.
        /// </summary>
        internal RegistrationBuilder(
            IPrerequisiteProviderMetadataBuilder metadataBuilder,
            IRegistrationInstanceFactoryBuilder<TImplementation> instanceFactoryBuilder)
            : base(metadataBuilder)
        {
            Guard.ArgumentIsNotNull(instanceFactoryBuilder, "instanceFactoryBuilder");

            _instanceFactoryBuilder = instanceFactoryBuilder;
        }

        /// <summary>
        /// Exposes the shared instance factory builder through its IRegistrationInstanceBuilder
        /// view.
        /// </summary>
        public IRegistrationInstanceBuilder RegistrationInstanceBuilder
        {
            get { return _instanceFactoryBuilder; }
        }

        public PrerequisiteFactoryBuilderWithInstance<IFactory<TInterface>> AsFactory()
        {
            // Build runs first, and InstanceFactory and InstancePrerequisites are read only after
            // it.
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            // The cast in the instance delegate assumes the configured context factory passes the
            // callback context through, as the default identity one does; a WithContext returning
            // another type makes it throw InvalidCastException.
            var builder =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithDefaultProvidedPrerequisite(new Prerequisite<TInterface>())
                    .WithInstance(context => instanceFactory.Create(new FactoryContext((IPrerequisiteCallbackContext) context)))
                    .WithFactoryInstance<TInterface>();

            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TInterface>>(builder);
        }

        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParameter, TInterface>> AsFactory<TParameter>()
        {
            return AsFactory<TParameter>(null);
        }

        /// <summary>
        /// The parameter is registered before Build so the built factory takes it into account.
        /// Unlike the parameterless AsFactory, no default provided prerequisite is added, so the
        /// provided set is whatever MetadataBuilder already held.
        /// </summary>
        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParameter, TInterface>> AsFactory<TParameter>(string parameterName)
        {
            _instanceFactoryBuilder.WithParameter<TParameter>(parameterName);
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            // The builder is returned wrapped, not built; each time the instance delegate runs it
            // creates a new ParameterizedFactory bound to that resolution's callback context.
            var builder =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithInstance(
                        context =>
                            new ParameterizedFactory<TParameter>(
                                instanceFactory,
                                (IPrerequisiteCallbackContext) context,
                                parameterName));

            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TParameter, TInterface>>(builder);
        }

        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>> AsFactory<TParam1, TParam2>()
        {
            return AsFactory<TParam1, TParam2>(null, null);
        }

        /// <summary>
        /// Same flow as the one-parameter overload, with both parameters registered in order before
        /// Build.
        /// </summary>
        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>> AsFactory<TParam1, TParam2>(string parameterName1, string parameterName2)
        {
            _instanceFactoryBuilder.WithParameter<TParam1>(parameterName1);
            _instanceFactoryBuilder.WithParameter<TParam2>(parameterName2);
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            var builder =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithInstance(
                        context =>
                            new ParameterizedFactory<TParam1, TParam2>(
                                instanceFactory,
                                (IPrerequisiteCallbackContext) context,
                                parameterName1,
                                parameterName2));

            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TInterface>>(builder);
        }

        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TInterface>> AsFactory<TParam1, TParam2, TParam3>()
        {
            return AsFactory<TParam1, TParam2, TParam3>(null, null, null);
        }

        /// <summary>
        /// Same flow with three parameters registered in order before Build.
        /// </summary>
        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TInterface>> AsFactory<TParam1, TParam2, TParam3>(string parameterName1, string parameterName2, string parameterName3)
        {
            _instanceFactoryBuilder.WithParameter<TParam1>(parameterName1);
            _instanceFactoryBuilder.WithParameter<TParam2>(parameterName2);
            _instanceFactoryBuilder.WithParameter<TParam3>(parameterName3);
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            var builder =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithInstance(
                        context =>
                            new ParameterizedFactory<TParam1, TParam2, TParam3>(
                                instanceFactory,
                                (IPrerequisiteCallbackContext) context,
                                parameterName1,
                                parameterName2,
                                parameterName3));

            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TInterface>>(builder);
        }

        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>> AsFactory<TParam1, TParam2, TParam3, TParam4>()
        {
            return AsFactory<TParam1, TParam2, TParam3, TParam4>(null, null, null, null);
        }

        /// <summary>
        /// Same flow with four parameters registered in order before Build.
        /// </summary>
        public PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>> AsFactory<TParam1, TParam2, TParam3, TParam4>(string parameterName1, string parameterName2, string parameterName3, string parameterName4)
        {
            _instanceFactoryBuilder.WithParameter<TParam1>(parameterName1);
            _instanceFactoryBuilder.WithParameter<TParam2>(parameterName2);
            _instanceFactoryBuilder.WithParameter<TParam3>(parameterName3);
            _instanceFactoryBuilder.WithParameter<TParam4>(parameterName4);
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            var builder =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithInstance(
                        context =>
                            new ParameterizedFactory<TParam1, TParam2, TParam3, TParam4>(
                                instanceFactory,
                                (IPrerequisiteCallbackContext) context,
                                parameterName1,
                                parameterName2,
                                parameterName3,
                                parameterName4));

            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TParam1, TParam2, TParam3, TParam4, TInterface>>(builder);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "instanceBuilder maybe null")]
        public override BaseMetadata Build()
        {
            _instanceFactoryBuilder.Build();
            var instanceFactory = _instanceFactoryBuilder.InstanceFactory;

            var metadata =
                MetadataBuilder.Clone()
                    .WithRequiredPrerequisites(_instanceFactoryBuilder.InstancePrerequisites)
                    .WithDefaultProvidedPrerequisite(new Prerequisite<TInterface>())
                    .WithInstance(context => instanceFactory.Create(new FactoryContext((IPrerequisiteCallbackContext) context)))
                    .WithInstanceType(typeof(TImplementation))
                    .Build();

            return metadata;
        }

        /// <summary>
        /// Writes to MetadataBuilder itself rather than a clone, so it affects later Build and
        /// AsFactory calls only; once set, the explicit provided entry replaces the default
        /// Prerequisite&lt;TInterface&gt;.
        /// </summary>
        internal RegistrationBuilder<TInterface, TImplementation> Handles(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            MetadataBuilder.WithProvidedPrerequisite(prerequisite);
            return this;
        }
    }
}
