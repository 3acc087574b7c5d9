using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a keyed generic prerequisite who's value is provided by a prerequisite provider with type T based on a generic type definition.
    /// </summary>
    [DataContract(Name = "KeyedGenericFactoryPrerequisite")]
    [Serializable]
    public class KeyedGenericFactoryPrerequisite<TKey, T> : KeyedPrerequisite<TKey, IFactory<T>>
    {
        /// <summary>
        /// This runs once for each closed T; T must be a constructed generic type so that its
        /// definition can be taken.
        /// </summary>
        static KeyedGenericFactoryPrerequisite()
        {
            Guard.IsTrue(typeof(T).IsGenericType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericFactoryPrerequisite{TKey, T}"/> class.
        /// </summary>
        public KeyedGenericFactoryPrerequisite()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericFactoryPrerequisite{TKey, T}"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public KeyedGenericFactoryPrerequisite(TKey key)
            : base(key)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericFactoryPrerequisite{TKey, T}"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="options">The prerequisite options.</param>
        public KeyedGenericFactoryPrerequisite(TKey key, PrerequisiteOptions options)
            : base(key, options)
        {
        }

        /// <summary>
        /// Converts the context prerequisite to a provider key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // The key keeps Key and Options but drops the type arguments, so every closed form of
            // T under one key shares a provider.
            return new KeyedGenericProviderPrerequisite<TKey>(typeof(T).GetGenericTypeDefinition(), this.Key, this.Options);
        }
    }
}
