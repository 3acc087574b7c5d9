/*
 * Computes a value by calling a function with the callback context; the caller supplies the
 * metadata that declares what the function needs.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Provides a value from a function.
    /// </summary>
    [DataContract(Name = "FunctionPrerequisite")]
    [Serializable]
    public sealed class FunctionPrerequisite<TPrerequisite> : BaseValuePrerequisite<TPrerequisite>
    {
        /// <summary>
        /// This field is not a data member and is excluded from binary serialization, so the
        /// function is not persisted with the prerequisite.
        /// </summary>
        [NonSerialized]
        private readonly Func<IPrerequisiteCallbackContext, TPrerequisite> _prerequisiteFunc;

        public FunctionPrerequisite(PrerequisiteMetadata prerequisiteMetadata, Func<IPrerequisiteCallbackContext, TPrerequisite> prerequisiteFunc)
            : base(prerequisiteMetadata)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, "prerequisiteFunc");

            _prerequisiteFunc = prerequisiteFunc;
        }

        /// <summary>
        /// Gets the prerequisite value asynchronously.
        /// </summary>
        /// <param name="context">The context.</param>
        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // The function runs anew on every call with the given context; its result is boxed and
            // wrapped by FromValue.
            return ((object)_prerequisiteFunc(context)).FromValue();
        }
    }
}
