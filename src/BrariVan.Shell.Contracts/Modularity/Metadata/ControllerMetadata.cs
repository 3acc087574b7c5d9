/*
 * Leaf metadata that records a controller type and compares instances by it. Two instances are
 * equal when they hold the same Type, and the hash is that type's hash, so equal instances hash
 * alike and work as set or dictionary keys. The type must be present when the object is
 * constructed and, through its data member, when it is deserialized.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about a controller.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ControllerMetadata", Namespace = "autobahn")]
    public sealed class ControllerMetadata :
        BaseLeafMetadata,
        IEquatable<ControllerMetadata>
    {
        [DataMember(Name = "controllerType", IsRequired = true, Order = 0)]
        private readonly Type _controllerType;

        /// <summary>
        /// Returns a new <see cref="ControllerMetadata"/> type.
        /// </summary>
        /// <param name="controllerType">The type of controller.</param>
        public ControllerMetadata(Type controllerType)
        {
            Guard.ArgumentIsNotNull(controllerType, nameof(controllerType));

            _controllerType = controllerType;
        }

        /// <summary>
        /// Gets the type of controller.
        /// </summary>
        public Type ControllerType => _controllerType;

        public override bool Equals(object obj) => Equals(obj as ControllerMetadata);

        public bool Equals(ControllerMetadata other)
        {
            if (other is null)
            {
                return false;

            }
            // Type equality separates closed generics, so controllers built on List<int> and
            // List<string> give unequal metadata.
            return other._controllerType == _controllerType;
        }

        /// <summary>
        /// Agrees with Equals: equal instances hold the same Type and so share its hash.
        /// </summary>
        public override int GetHashCode() => _controllerType.GetHashCode();

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
