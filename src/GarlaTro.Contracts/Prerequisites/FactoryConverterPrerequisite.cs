/*
 * Exposes a prerequisite as a factory that fetches its value on demand. The source is declared
 * with the pull model, and GetValueAsync asks the context for a value provider rather than a
 * value. Each Create call on the returned factory therefore reads the provider again.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract(Name = "FactoryConverterPrerequisite1")]
    [Serializable]
    public sealed class FactoryConverterPrerequisite<TResult> : BaseValuePrerequisite<IFactory<TResult>>
    {
        [DataMember(IsRequired = true, Name = "prerequisite")]
        private readonly Prerequisite<TResult> _prerequisite;

        public FactoryConverterPrerequisite(Prerequisite<TResult> prerequisite)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PullModel)))
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        public Prerequisite<TResult> Prerequisite
        {
            get
            {
                return _prerequisite;
            }
        }

        /// <summary>
        /// Starts the AppendParameter chain: the resulting factory accepts a T argument it does not
        /// use, and a second AppendParameter adds another.
        /// </summary>
        public FactoryConverterPrerequisite<T, TResult> AppendParameter<T>()
        {
            return new FactoryConverterPrerequisite<T, TResult>(this);
        }

        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // Uses GetProvider rather than Get, so the value is not read here but at each later
            // Create call.
            return ((object)new Factory(context.GetProvider(_prerequisite))).FromValue();
        }

        #region Nested classes

        private sealed class Factory : IFactory<TResult>
        {
            private readonly IPrerequisiteValueProvider<TResult> _provider;

            public Factory(IPrerequisiteValueProvider<TResult> provider)
            {
                _provider = provider;
            }

            public TResult Create()
            {
                return _provider.Get();
            }
        }

        #endregion
    }
}
