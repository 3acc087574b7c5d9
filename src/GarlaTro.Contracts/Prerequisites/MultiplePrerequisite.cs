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
    [DataContract(Name = "MultiplePrerequisite")]
    [ImmutableObject(true)]
    public sealed class MultiplePrerequisite<TPrerequisite> : Prerequisite<TPrerequisite[]>
    {
        /// <summary>
        /// The element prerequisite carries the identity of this array-valued node for equality,
        /// provider key and visiting.
        /// </summary>
        [DataMember(Name = "prerequisite", IsRequired = true, Order = 1)]
        private readonly Prerequisite<TPrerequisite> _prerequisite;

        /// <summary> Initializes a new instance of the MultiplePrerequisite class. </summary>
        public MultiplePrerequisite()
            : this(new Prerequisite<TPrerequisite>(PrerequisiteOptions.Multiple))
        {
        }

        /// <summary> Initializes a new instance of the MultiplePrerequisite class. </summary>
        public MultiplePrerequisite(Prerequisite<TPrerequisite> prerequisite)
            : base(PrerequisiteOptions.Multiple)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            // Only the Multiple flag is checked; an element prerequisite created with None is
            // rejected.
            Guard.ArgumentSatisfies(prerequisite.Options.HasFlag(PrerequisiteOptions.Multiple), nameof(prerequisite), "There should be a prerequisite with multiple option enabled.");

            // Nothing else is stored, so two instances differ only through this field.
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
            var m = other as MultiplePrerequisite<TPrerequisite>;
            // The type test keeps a MultiplePrerequisiteByOr with the same element from comparing
            // equal.
            return m != null && _prerequisite.Equals(m._prerequisite);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            // The provider key is the element prerequisite's, so the array is resolved from
            // providers of the element type.
            return _prerequisite.ToProviderKey();
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisite.Accept(visitor);
        }
    }
}
