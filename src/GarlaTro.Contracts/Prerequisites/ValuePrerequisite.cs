using System.Threading.Tasks;
using BrariVan.Common;
using System;
using BrariVan.Common.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the real value as a prerequisite. </summary>
    /// <typeparam name="TPrerequisite"> Type of a prerequisite. </typeparam>
    [Serializable]
    [DataContract(Name = "ValuePrerequisite")]
    public sealed class ValuePrerequisite<TPrerequisite> : BaseValuePrerequisite<TPrerequisite>
    {
        /// <summary>
        /// The literal value is serialized with the node; TPrerequisite therefore has to be
        /// serializable by the data contract serializer.
        /// </summary>
        [DataMember(IsRequired = true, Name = "value")]
        private readonly TPrerequisite _value;

        /// <summary> Initializes a new instance of the ValuePrerequisite{TPrerequisite} class with value. </summary>
        /// <param name="value">
        /// The prerequisite value.
        /// </param>
        public ValuePrerequisite(TPrerequisite value)
            : base(PrerequisiteMetadata.Empty)
        {
            // Null is accepted as a literal value.
            _value = value;
        }

        /// <summary> Gets the value. </summary>
        public TPrerequisite Value
        {
            get
            {
                return _value;
            }
        }

        #region BaseValuePrerequisite Members

        /// <summary> Gets the prerequisite value as an asynchronous operation. </summary>
        /// <param name="context">
        /// The prerequisite callback context.
        /// </param>
        /// <returns> A task that represents the asynchronous prerequisite operation. The task result contains the prerequisite value. </returns>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public override Task<Object> GetValueAsync(IPrerequisiteCallbackContext context)
        {
            // The context is not otherwise used; the value is already known.
            Guard.ArgumentIsNotNull(context, nameof(context));

            // The value is boxed and wrapped in a task, so callers await it as they would await a
            // provider.
            return ((Object)_value).FromValue();
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            // A direct cast is used here, so another type throws instead of returning false.
            var p = (ValuePrerequisite<TPrerequisite>)other;
            return EqualityComparer<TPrerequisite>.Default.Equals(_value, p._value);
        }

        protected override int GetHashCodeCore()
        {
            // The value is mixed into the base hash so that literals of the same type spread
            // apart.
            return HashCodeHelper.Combine(base.GetHashCodeCore(), _value);
        }

        #endregion
    }
}
