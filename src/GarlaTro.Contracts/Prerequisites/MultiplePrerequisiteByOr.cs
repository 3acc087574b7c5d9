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
    [DataContract(Name = "MultiplePrerequisiteByOr")]
    [ImmutableObject(true)]
    public sealed class MultiplePrerequisiteByOr<TPrerequisite> : Prerequisite<TPrerequisite[]>
    {
        /// <summary>
        /// The element prerequisite determines equality, the provider key and visiting for this
        /// array-valued node.
        /// </summary>
        [DataMember(Name = "prerequisite", IsRequired = true, Order = 1)]
        private readonly Prerequisite<TPrerequisite> _prerequisite;

        /// <summary> Initializes a new instance of the MultiplePrerequisiteByOr class. </summary>
        public MultiplePrerequisiteByOr()
            : this(new Prerequisite<TPrerequisite>(PrerequisiteOptions.MultipleByOr))
        {
        }

        /// <summary> Initializes a new instance of the MultiplePrerequisiteByOr class. </summary>
        public MultiplePrerequisiteByOr(Prerequisite<TPrerequisite> prerequisite)
            : base(PrerequisiteOptions.MultipleByOr)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            // The check is for the Multiple flag, not MultipleByOr, so an element prerequisite
            // passes only if its options include the Multiple bit.
            Guard.ArgumentSatisfies(prerequisite.Options.HasFlag(PrerequisiteOptions.Multiple), nameof(prerequisite), "There should be a prerequisite with multiple option enabled.");

            _prerequisite = prerequisite;
        }

        /// <summary> Gets the prerequisite of the array of elements. </summary>
        public Prerequisite<TPrerequisite> Prerequisite
        {
            get
            {
                return _prerequisite;
            }
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            var m = other as MultiplePrerequisiteByOr<TPrerequisite>;
            // The type test keeps a MultiplePrerequisite with the same element from comparing
            // equal.
            return m != null && _prerequisite.Equals(m._prerequisite);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Values resolve under the element prerequisite's provider key.
            return _prerequisite.ToProviderKey();
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisite.Accept(visitor);
        }
    }
}
