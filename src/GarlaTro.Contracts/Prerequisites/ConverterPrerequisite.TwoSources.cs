/*
 * Computes a value from two source prerequisites with a two-argument function. The constructor
 * declares both sources as push-model required prerequisites in the metadata. GetValueAsync reads
 * their values from the callback context, applies the function and wraps the result as the task's
 * value.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract(Name = "ConverterPrerequisite`3")]
    [Serializable]
    public sealed class ConverterPrerequisite<TPrerequisiteFrom1, TPrerequisiteFrom2, TPrerequisiteTo> : BaseValuePrerequisite<TPrerequisiteTo>
    {
        [DataMember(IsRequired = true, Name = "prerequisite1")]
        private readonly Prerequisite<TPrerequisiteFrom1> _first;

        [DataMember(IsRequired = true, Name = "prerequisite2")]
        private readonly Prerequisite<TPrerequisiteFrom2> _second;

        /// <summary>
        /// This field is not a data member and is excluded from binary serialization, so the
        /// function is not part of the persisted state; the two source prerequisites are.
        /// </summary>
        [NonSerialized]
        private readonly Func<TPrerequisiteFrom1, TPrerequisiteFrom2, TPrerequisiteTo> _converterFunc;

        public ConverterPrerequisite(Prerequisite<TPrerequisiteFrom1> first, Prerequisite<TPrerequisiteFrom2> second, Func<TPrerequisiteFrom1, TPrerequisiteFrom2, TPrerequisiteTo> converterFunc)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(first, RequiredPrerequisiteOptions.PushModel), new RequiredPrerequisite(second, RequiredPrerequisiteOptions.PushModel)))
        {
            Guard.ArgumentIsNotNull(first, "first");
            Guard.ArgumentIsNotNull(second, "second");

            _first = first;
            _second = second;
            _converterFunc = converterFunc;
        }

        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            var param1 = context.Get(_first);
            var param2 = context.Get(_second);

            // The cast to object boxes value results so FromValue yields a Task<object>. For
            // example, sources 2 and 3 with (a, b) => a + b give 5.
            return ((object)_converterFunc(param1, param2)).FromValue();
        }
    }
}
