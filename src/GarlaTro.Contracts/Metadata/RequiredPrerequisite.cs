namespace GarlaTro.Contracts.Metadata {
    using System;
    using System.Runtime.Serialization;
    using BrariVan.Common;
    using BrariVan.Common.Helpers;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     Represents a prerequisite that can be used along with <see cref="RequiredPrerequisiteOptions"/> in <see cref="PrerequisiteMetadata"/>
    /// to filter the items based on the availability of a specific prerequisite.
    /// </summary>
    [Serializable]
    [DataContract(Name = "RequiredPrerequisite")]
    public sealed class RequiredPrerequisite : IEquatable<RequiredPrerequisite> {
        /// <summary>
        /// The data member names and orders form the serialized contract; changing them breaks
        /// existing serialized data.
        /// </summary>
        [DataMember(Name = "prerequisite", Order = 0)]
        private readonly BasePrerequisite _prerequisite;
        [DataMember(Name = "options", Order = 1)]
        private readonly RequiredPrerequisiteOptions _options;

        /// <summary>
        /// The options are stored as given without any check; only the prerequisite is guarded
        /// against null.
        /// </summary>
        public RequiredPrerequisite(BasePrerequisite prerequisite, RequiredPrerequisiteOptions options) {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            _prerequisite = prerequisite;
            _options = options;
        }

        /// <summary>
        /// The prerequisite.
        /// </summary>
        public BasePrerequisite Prerequisite {
            get {
                return _prerequisite;
            }
        }

        /// <summary>
        /// The prerequisite options.
        /// </summary>
        public RequiredPrerequisiteOptions Options {
            get {
                return _options;
            }
        }

        /// <summary>
        /// Converts given instance of <see cref="RequiredPrerequisite"/> to <see cref="BasePrerequisite"/>.
        /// </summary>
        /// <param name="requiredPrerequisite">The instance of <see cref="RequiredPrerequisite"/> to convert.</param>
        public static implicit operator BasePrerequisite(RequiredPrerequisite requiredPrerequisite) {
            // A null instance is rejected by the guard instead of converting to a null
            // prerequisite.
            Guard.ArgumentIsNotNull(requiredPrerequisite, "requiredPrerequisite");
            // The options are dropped by this conversion. Passing a RequiredPrerequisite where a
            // BasePrerequisite is expected loses them silently.
            return requiredPrerequisite.Prerequisite;
        }
        
        /// <summary>
        ///     Determines whether the specified <see cref="RequiredPrerequisite" /> instance is equal to the current instance.
        /// </summary>
        /// <param name="other">The instance of <see cref="RequiredPrerequisite" /> class to compare.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified instance of <see cref="RequiredPrerequisite" /> equals to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public bool Equals(RequiredPrerequisite other) {
            // The prerequisite and the options must both match. The same prerequisite with
            // different options gives two distinct entries.
            return other != null &&
                Prerequisite.Equals(other.Prerequisite) &&
                Options == other.Options;
        }
        
        /// <summary>
        /// Determines whether the specified System.Object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current instance.</param>
        /// <returns>
        /// This method returns <c>true</c> if the specified System.Object is equal to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            return Equals(obj as RequiredPrerequisite);
        }

        /// <summary>
        ///     Returns a hash code for this <see cref="RequiredPrerequisite" /> instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode() {
            return HashCodeHelper.GetHashCode(Prerequisite, Options);
        }

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>A <see cref="System.String" /> containing a string representation of the current instance.</returns>
        public override string ToString() {
            // Printed as "options : prerequisite". No culture is passed, so the current culture
            // applies.
            return string.Format("{0} : {1}", Options, Prerequisite);
        }
    }
}
