/*
 * Turns a parameterless factory prerequisite into one whose factory takes a TParam argument.
 * GetValueAsync reads the IFactory<TResult> from the callback context and wraps it in a nested
 * adapter. AppendParameter adds a second argument by wrapping this instance in the two-parameter
 * form.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract(Name = "FactoryConverterPrerequisite2")]
    [Serializable]
    public sealed class FactoryConverterPrerequisite<TParam, TResult> : BaseValuePrerequisite<IFactory<TParam, TResult>>
    {
        [DataMember(IsRequired = true, Name = "prerequisite")]
        private readonly Prerequisite<IFactory<TResult>> _prerequisite;

        public FactoryConverterPrerequisite(Prerequisite<IFactory<TResult>> prerequisite)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PushModel)))
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        public Prerequisite<IFactory<TResult>> Prerequisite
        {
            get
            {
                return _prerequisite;
            }
        }

        /// <summary>
        /// Chains arities: AppendParameter&lt;T&gt; here gives a factory of (TParam, T) whose
        /// Create calls this one with the first argument.
        /// </summary>
        public FactoryConverterPrerequisite<TParam, T, TResult> AppendParameter<T>()
        {
            return new FactoryConverterPrerequisite<TParam, T, TResult>(this);
        }

        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            return ((object)new Factory(context.Get(_prerequisite))).FromValue();
        }

        #region Nested classes

        private sealed class Factory : IFactory<TParam, TResult>
        {
            private readonly IFactory<TResult> _factory;

            public Factory(IFactory<TResult> factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// The argument is not passed on; each call delegates to the wrapped parameterless
            /// Create. For example, Create(42) returns whatever Create() returns.
            /// </summary>
            public TResult Create(TParam param)
            {
                return _factory.Create();
            }
        }

        #endregion
    }
}
