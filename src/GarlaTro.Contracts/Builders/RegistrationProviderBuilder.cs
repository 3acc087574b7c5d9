/*
 * Builds provider metadata for a provider type created through a generated instance factory, and
 * supplies a callback context that records requested prerequisites without producing real values.
 * Build first finishes the instance factory builder. It then adds the required prerequisites, an
 * empty default provided prerequisite, an instance callback and the instance type to the result of
 * the metadata builder's Clone. RequiredPrerequisiteReader answers every request with default
 * values or stub providers and adds a RequiredPrerequisite to a set, marked push for direct values
 * and pull for providers.
 */
namespace GarlaTro.Contracts.Builders
{
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GarlaTro.Contracts.Builders.RegistrationInstanceBuilders;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Contracts.Prerequisites;

    public class RegistrationProviderBuilder<TProvider> : BasePrerequisiteProviderBuilder<RegistrationProviderBuilder<TProvider>, TProvider>, IRegistrationBuilder
    {
        /// <summary>
        /// Receives constructor dependencies and later yields both the instance factory and the
        /// prerequisites it needs.
        /// </summary>
        private readonly IRegistrationInstanceFactoryBuilder<TProvider> _instanceFactoryBuilder;

        public RegistrationProviderBuilder()
            : this(new PrerequisiteProviderMetadataBuilder(), new RegistrationInstanceFactoryBuilder<TProvider>())
        {
        }

        internal RegistrationProviderBuilder(IPrerequisiteProviderMetadataBuilder metadataBuilder, IRegistrationInstanceFactoryBuilder<TProvider> instanceFactoryBuilder)
            : base(metadataBuilder)
        {
            Guard.ArgumentIsNotNull(instanceFactoryBuilder, nameof(instanceFactoryBuilder));

            this._instanceFactoryBuilder = instanceFactoryBuilder;
        }

        public IRegistrationInstanceBuilder RegistrationInstanceBuilder
        {
            get
            {
                return this._instanceFactoryBuilder;
            }
        }

        public override BaseMetadata Build()
        {
            // Builds first, so the factory and prerequisites read next come from this build.
            this._instanceFactoryBuilder.Build();
            // The factory is captured once here and reused for every instance the metadata later
            // creates.
            IFactory<IFactoryContext, TProvider> instanceFactory = this._instanceFactoryBuilder.InstanceFactory;
            // The instance callback wraps each callback context in a new FactoryContext; a context
            // that is not an IPrerequisiteCallbackContext makes the cast throw
            // InvalidCastException.
            IPrerequisiteProviderMetadataBuilder builder = this.MetadataBuilder.Clone()
                                                          .WithRequiredPrerequisites(this._instanceFactoryBuilder.InstancePrerequisites)
                                                          .WithDefaultProvidedPrerequisite(EmptyPrerequisite.Value)
                                                          .WithInstance(context => instanceFactory.Create(new FactoryContext((IPrerequisiteCallbackContext)context)))
                                                          .WithInstanceType(typeof (TProvider));
            return builder.Build();
        }
    }

    internal sealed class RequiredPrerequisiteReader : IPrerequisiteCallbackContext
    {
        /// <summary>
        /// Get returns default(T), which is 0 for int and null for reference types, and GetAsync
        /// returns a completed task holding that value.
        /// </summary>
        private class PrerequisiteValueProviderStub<T> : IPrerequisiteValueProvider<T>
        {
            public T Get()
            {
                return default(T);
            }

            public Task<T> GetAsync()
            {
                return default(T).FromValue();
            }
        }

        /// <summary>
        /// Keyed lookups also return default values; the unkeyed members come from the base stub.
        /// </summary>
        private sealed class KeyedPrerequisiteValueProviderStub<TKey, T>: PrerequisiteValueProviderStub<T>, IKeyedPrerequisiteValueProvider<TKey, T>
        {
            public T Get(TKey key)
            {
                return default(T);
            }

            public Task<T> GetAsync(TKey key)
            {
                return default(T).FromValue();
            }
        }

        /// <summary>
        /// A set, so repeated requests for an equal RequiredPrerequisite are stored once.
        /// </summary>
        private readonly HashSet<RequiredPrerequisite> _requiredPrerequisites;

        /// <summary>
        /// One completed task with a null result, shared by all readers.
        /// </summary>
        private static readonly Task<Exception> EmptyFailureReason = ((Exception)null).FromValue();

        public RequiredPrerequisiteReader()
        {
            this._requiredPrerequisites = new HashSet<RequiredPrerequisite>();
        }

        /// <summary>
        /// All three status flags are false regardless of what has been recorded.
        /// </summary>
        public bool IsPermitted
        {
            get
            {
                return false;
            }
        }

        public bool IsFaulted
        {
            get
            {
                return false;
            }
        }

        public bool IsSucceeded
        {
            get
            {
                return false;
            }
        }

        public HashSet<RequiredPrerequisite> RequiredPrerequisites
        {
            get
            {
                return this._requiredPrerequisites;
            }
        }

        public T Get<T>(Prerequisite<T> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // Push model: the caller asked for the value itself and receives default(T).
            this.RequiredPrerequisites.Add(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PushModel));
            return default(T);
        }

        public IPrerequisiteValueProvider<T> GetProvider<T>(Prerequisite<T> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // Pull model: the caller asked for a provider, which here is a stub.
            this.RequiredPrerequisites.Add(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PullModel));
            return new PrerequisiteValueProviderStub<T>();
        }

        public IKeyedPrerequisiteValueProvider<TKey, TPrerequisite> GetProvider<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            this.RequiredPrerequisites.Add(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PullModel));
            return new KeyedPrerequisiteValueProviderStub<TKey, TPrerequisite>();
        }

        public Task<Exception> GetFailureReasonAsync()
        {
            return EmptyFailureReason;
        }
    }
}
