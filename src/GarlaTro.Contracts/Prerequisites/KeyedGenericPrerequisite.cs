using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a keyed generic prerequisite who's value is provided by a prerequisite provider with type T based on a generic type definition.
    /// </summary>
    [DataContract(Name = "KeyedGenericPrerequisite")]
    [Serializable]
    public class KeyedGenericPrerequisite<TKey, T> : KeyedPrerequisite<TKey, T>
    {
        /// <summary>
        /// This runs once for each closed T. A non-generic T fails here, before any instance
        /// exists.
        /// </summary>
        static KeyedGenericPrerequisite()
        {
            Guard.IsTrue(typeof(T).IsGenericType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericPrerequisite{TKey, T}"/> class.
        /// </summary>
        public KeyedGenericPrerequisite()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericPrerequisite{TKey, T}"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public KeyedGenericPrerequisite(TKey key)
            : base(key)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericPrerequisite{TKey, T}"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="options">The prerequisite options.</param>
        public KeyedGenericPrerequisite(TKey key, PrerequisiteOptions options)
            : base(key, options)
        {
        }

        /// <summary>
        /// Converts the context prerequisite to a provider key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Closed forms of one generic definition under the same key resolve through one shared
            // provider key.
            return new KeyedGenericProviderPrerequisite<TKey>(typeof(T).GetGenericTypeDefinition(), this.Key, this.Options);
        }
    }
}
