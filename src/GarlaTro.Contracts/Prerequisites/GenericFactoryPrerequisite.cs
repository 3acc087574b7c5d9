using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a prerequisite who's value is provided by a provider with type <see cref="IFactory{T}"/>.
    /// </summary>
    [DataContract(Name = "GenericFactoryPrerequisite")]
    [Serializable]
    public class GenericFactoryPrerequisite<T> : Prerequisite<IFactory<T>>
    {
        /// <summary>
        /// This runs once for each closed T. A non-generic T fails here, before any instance
        /// exists.
        /// </summary>
        static GenericFactoryPrerequisite()
        {
            Guard.IsTrue(typeof(T).IsGenericType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericFactoryPrerequisite{T}"/> class.
        /// </summary>
        public GenericFactoryPrerequisite()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericFactoryPrerequisite{T}"/> class.
        /// </summary>
        /// <param name="options">The prerequisite options.</param>
        public GenericFactoryPrerequisite(PrerequisiteOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// Converts the context prerequisite to a provider key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // The key drops the type arguments. For example, IFactory<List<int>> maps to a key on
            // List<> with the same options.
            return new GenericProviderPrerequisite(typeof(T).GetGenericTypeDefinition(), this.Options);
        }
    }
}
