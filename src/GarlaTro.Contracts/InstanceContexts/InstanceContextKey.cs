namespace GarlaTro.Contracts.InstanceContexts {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    ///     Represents a unique identifier key associated with an instance context.
    /// </summary>
    [Serializable]
    [DataContract(Name = "key")]
    public struct InstanceContextKey : IEquatable<InstanceContextKey> {
        /// <summary>
        /// The default value holds a null key. Empty therefore applies to every key and equals any
        /// key built from null.
        /// </summary>
        public static readonly InstanceContextKey Empty;

        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly string _value;

        /// <summary>
        ///     Constructs an instance of <see cref="InstanceContextKey" />.
        /// </summary>
        /// <param name="value">The unique key value.</param>
        public InstanceContextKey(string value) {
            // A null value is accepted and gives a key equal to Empty.
            _value = value;
        }

        /// <summary>
        ///     Returns whether two instances of <see cref="InstanceContextKey" /> are equal.
        /// </summary>
        /// <param name="left">The left-hand side instance of <see cref="InstanceContextKey" />.</param>
        /// <param name="right">The right-hand side instance of <see cref="InstanceContextKey" />.</param>
        public static bool operator ==(InstanceContextKey left, InstanceContextKey right) {
            return left.Equals(right);
        }

        /// <summary>
        ///     Returns whether two instances of <see cref="InstanceContextKey" /> are not equal.
        /// </summary>
        /// <param name="left">The left-hand side instance of <see cref="InstanceContextKey" />.</param>
        /// <param name="right">The right-hand side instance of <see cref="InstanceContextKey" />.</param>
        public static bool operator !=(InstanceContextKey left, InstanceContextKey right) {
            return !left.Equals(right);
        }

        /// <summary>
        ///     Returns whether the current instance of <see cref="InstanceContextKey" /> is applicable to a given one.
        /// </summary>
        /// <param name="other">The instance of <see cref="InstanceContextKey" />.</param>
        public bool IsApplicableTo(InstanceContextKey other) {
            // A null key acts as a wildcard, and the check is one-directional.
            // Empty.IsApplicableTo(new InstanceContextKey("a")) is true, but new
            // InstanceContextKey("a").IsApplicableTo(Empty) is false.
            return (_value == null) || (_value == other._value);
        }

        #region Object overrides

        /// <summary>
        ///     Determines whether the specified <see cref="InstanceContextKey" /> instance is equal to the current instance.
        /// </summary>
        /// <param name="other">The instance of <see cref="InstanceContextKey" /> class to compare.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified instance of <see cref="InstanceContextKey" /> equals to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public bool Equals(InstanceContextKey other) {
            // String == is an ordinal, case-sensitive comparison, so "A" and "a" are different
            // keys.
            return _value == other._value;
        }

        /// <summary>
        ///     Determines whether the specified System.Object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current instance.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified System.Object is equal to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            return (obj is InstanceContextKey) && Equals((InstanceContextKey)obj);
        }

        /// <summary>
        ///     Returns a hash code for this <see cref="InstanceContextKey" /> instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode() {
            // A null key hashes to 0. Keys that are equal, including two null keys, always produce
            // the same hash.
            return _value != null ? _value.GetHashCode() : 0;
        }

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>A <see cref="System.String" /> containing a string representation of the current instance.</returns>
        public override string ToString() {
            // Returns null for Empty and for any key built from null.
            return _value;
        }

        #endregion
    }
}
