using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a prerequisite who's value is provided by a provider with type T.
    /// </summary>
    [DataContract(Name = "GenericPrerequisite")]
    [Serializable]
    public class GenericPrerequisite<T> : Prerequisite<T>
    {
        static GenericPrerequisite()
        {
            Guard.IsTrue(typeof(T).IsGenericType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPrerequisite{T}"/> class.
        /// </summary>
        public GenericPrerequisite()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPrerequisite{T}"/> class.
        /// </summary>
        /// <param name="options">The prerequisite transfer options.</param>
        public GenericPrerequisite(PrerequisiteOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// Converts the context prerequisite to a provider key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Every closed form of one generic definition, for example Foo<int> and Foo<string>,
            // shares a single provider key.
            return new GenericProviderPrerequisite(typeof(T).GetGenericTypeDefinition(), this.Options);
        }
    }
}
