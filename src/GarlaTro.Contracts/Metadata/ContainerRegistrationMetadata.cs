using BrariVan.Common;

namespace GarlaTro.Contracts.Metadata
{
    /// <summary> Provides the metadata for the prerequisites registrations. </summary>
    public sealed class ContainerRegistrationMetadata : BaseMetadata
    {
        /// <summary>
        /// The array is stored without copying; changes the caller makes later show through
        /// Prerequisites.
        /// </summary>
        private readonly Prerequisites.BasePrerequisite[] _prerequisites;

        public ContainerRegistrationMetadata(Prerequisites.BasePrerequisite[] prerequisites)
        {
            // An empty array is allowed and simply gives a visit with no calls.
            Guard.ArgumentIsNotNull(prerequisites, nameof(prerequisites));

            _prerequisites = prerequisites;
        }

        /// <summary> Gets registered prerequisites. </summary>
        public Prerequisites.BasePrerequisite[] Prerequisites
        {
            get
            {
                return _prerequisites;
            }
        }

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> The metadata visitor. </param>
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // Items are visited in array order; a null entry would throw here.
            foreach (var item in Prerequisites)
            {
                item.Accept(visitor);
            }
        }
    }
}
