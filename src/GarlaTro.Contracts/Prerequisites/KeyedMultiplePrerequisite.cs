using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the prerequisite which value is an array with the specified type of elements with a multiple option. </summary>
    /// <typeparam name="TPrerequisite"> Type of prerequisite item. </typeparam>
    [Serializable]
    [DataContract(Name = "KeyedMultiplePrerequisite")]
    [ImmutableObject(true)]
    public sealed class KeyedMultiplePrerequisite<TKey, TPrerequisite> : KeyedPrerequisite<TKey, TPrerequisite[]>
    {
        /// <summary>
        /// The wrapped element prerequisite is what gets compared, resolved as a provider key and
        /// visited, so this array-valued node has no behaviour of its own beyond it.
        /// </summary>
        [DataMember(Name = "prerequisite", IsRequired = true, Order = 1)]
        private readonly KeyedPrerequisite<TKey, TPrerequisite> _prerequisite;

        /// <summary> Initializes a new instance of the KeyedMultiplePrerequisite class. </summary>
        public KeyedMultiplePrerequisite(TKey key)
            : this(new KeyedPrerequisite<TKey, TPrerequisite>(key, PrerequisiteOptions.Multiple))
        {
        }

        /// <summary> Initializes a new instance of the KeyedMultiplePrerequisite class. </summary>
        public KeyedMultiplePrerequisite(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            : base(prerequisite.Key, PrerequisiteOptions.Multiple)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            // Only the Multiple flag is checked, so an element prerequisite built with None is
            // rejected here.
            Guard.ArgumentSatisfies(prerequisite.Options.HasFlag(PrerequisiteOptions.Multiple), nameof(prerequisite), "There should be a prerequisite with multiple option enabled.");

            // Equality, provider key and visiting all forward to this element prerequisite.
            _prerequisite = prerequisite;
        }

        /// <summary> Gets the prerequisite of the array of elements. </summary>
        public KeyedPrerequisite<TKey, TPrerequisite> Prerequisite
        {
            get
            {
                return _prerequisite;
            }
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            var m = other as KeyedMultiplePrerequisite<TKey, TPrerequisite>;
            // Two instances are equal only when their element prerequisites are equal; the key
            // passed to the base is not compared again here.
            return m != null && Prerequisite.Equals(m.Prerequisite);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Values are looked up under the element prerequisite's provider key, not under the
            // array type.
            return Prerequisite.ToProviderKey();
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisite.Accept(visitor);
        }
    }
}
