/*
 * Adapts a one-argument factory prerequisite to a two-argument factory. The one-argument factory
 * is declared as a push-model requirement in the metadata, then read from the callback context in
 * GetValueAsync and wrapped in a nested adapter. This class offers no further AppendParameter
 * step.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract(Name = "FactoryConverterPrerequisite3")]
    [Serializable]
    public sealed class FactoryConverterPrerequisite<TParam1, TParam2, TResult> : BaseValuePrerequisite<IFactory<TParam1, TParam2, TResult>>
    {
        [DataMember(IsRequired = true, Name = "prerequisite")]
        private readonly Prerequisite<IFactory<TParam1, TResult>> _prerequisite;

        public FactoryConverterPrerequisite(Prerequisite<IFactory<TParam1, TResult>> prerequisite)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PushModel)))
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        public Prerequisite<IFactory<TParam1, TResult>> Prerequisite
        {
            get
            {
                return _prerequisite;
            }
        }

        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // The factory is read once here, and the adapter holds it for all later Create calls.
            return ((object)new Factory(context.Get(_prerequisite))).FromValue();
        }

        #region Nested classes

        private sealed class Factory : IFactory<TParam1, TParam2, TResult>
        {
            private readonly IFactory<TParam1, TResult> _factory;

            public Factory(IFactory<TParam1, TResult> factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// Only param1 reaches the wrapped factory; param2 is not forwarded. Example: when the
            /// wrapped factory is the one-parameter adapter, Create(a, b) calls Create(a), which
            /// calls the parameterless Create().
            /// </summary>
            public TResult Create(TParam1 param1, TParam2 param2)
            {
                return _factory.Create(param1);
            }
        }

        #endregion
    }
}
