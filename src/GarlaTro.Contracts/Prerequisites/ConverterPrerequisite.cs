/*
 * Derives a value from one source prerequisite, either unchanged or passed through a conversion
 * function. The source is declared as a push-model required prerequisite in the metadata.
 * GetValueAsync reads it from the callback context.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract(Name = "ConverterPrerequisite`2")]
    [Serializable]
    public sealed class ConverterPrerequisite<TPrerequisiteFrom, TPrerequisiteTo> : BaseValuePrerequisite<TPrerequisiteTo>
    {
        [DataMember(IsRequired = true, Name = "prerequisite")]
        private readonly Prerequisite<TPrerequisiteFrom> _prerequisite;

        /// <summary>
        /// This field is excluded from serialization, so the function is not persisted; the source
        /// prerequisite is a data member.
        /// </summary>
        [NonSerialized]
        private readonly Func<TPrerequisiteFrom, TPrerequisiteTo> _converterFunc;

        /// <summary>
        /// Without a function, GetValueAsync returns the source value as is, typed only as object.
        /// </summary>
        public ConverterPrerequisite(Prerequisite<TPrerequisiteFrom> prerequisite)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PushModel)))
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        public ConverterPrerequisite(Prerequisite<TPrerequisiteFrom> prerequisite, Func<TPrerequisiteFrom, TPrerequisiteTo> converterFunc)
            : base(new PrerequisiteMetadata(new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PushModel)))
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            Guard.ArgumentIsNotNull(converterFunc, "converterFunc");

            _prerequisite = prerequisite;
            _converterFunc = converterFunc;
        }

        public override Task<object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            var result = context.Get(_prerequisite);

            // Example: a source of 5 with x => x.ToString() yields "5"; with no function it yields
            // the boxed 5.
            return ((_converterFunc != null) ? (object)_converterFunc(result) : result).FromValue();
        }
    }
}
