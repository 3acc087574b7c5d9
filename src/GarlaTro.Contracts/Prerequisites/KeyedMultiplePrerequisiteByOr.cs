using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the prerequisite which value is an array with the specified type of elements with a multiple by or option. </summary>
    /// <typeparam name="TPrerequisite"> Type of prerequisite item. </typeparam>
    [Serializable]
    [DataContract(Name = "KeyedMultiplePrerequisiteByOr")]
    [ImmutableObject(true)]
    public sealed class KeyedMultiplePrerequisiteByOr<TKey, TPrerequisite> : KeyedPrerequisite<TKey, TPrerequisite[]>
    {
        /// <summary>
        /// The wrapped element prerequisite drives equality, the provider key and visiting; this
        /// node only changes the options to MultipleByOr.
        /// </summary>
        [DataMember(Name = "prerequisite", IsRequired = true, Order = 1)]
        private readonly KeyedPrerequisite<TKey, TPrerequisite> _prerequisite;

        /// <summary> Initializes a new instance of the KeyedMultiplePrerequisiteByOr class. </summary>
        public KeyedMultiplePrerequisiteByOr(TKey key)
            : this(new KeyedPrerequisite<TKey, TPrerequisite>(key, PrerequisiteOptions.MultipleByOr))
        {
        }

        /// <summary> Initializes a new instance of the KeyedMultiplePrerequisiteByOr class. </summary>
        public KeyedMultiplePrerequisiteByOr(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            : base(prerequisite.Key, PrerequisiteOptions.MultipleByOr)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            // The check is for the Multiple flag, not MultipleByOr, so an element prerequisite
            // built with MultipleByOr passes only if that value includes the Multiple bit.
            Guard.ArgumentSatisfies(prerequisite.Options.HasFlag(PrerequisiteOptions.Multiple), nameof(prerequisite), "There should be a prerequisite with multiple option enabled.");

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
            var m = other as KeyedMultiplePrerequisiteByOr<TKey, TPrerequisite>;
            // A KeyedMultiplePrerequisite with the same element prerequisite is still unequal,
            // because the type test fails first.
            return m != null && Prerequisite.Equals(m.Prerequisite);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Values are looked up under the element prerequisite's provider key.
            return Prerequisite.ToProviderKey();
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisite.Accept(visitor);
        }
    }
}
