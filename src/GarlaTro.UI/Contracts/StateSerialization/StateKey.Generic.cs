/*
 * Wraps an untyped StateKey whose type name is taken from TData. This gives keys a compile-time
 * data type, while equality, hashing, text and serialization all come from the wrapped key.
 */
namespace GarlaTro.UI.Contracts.StateSerialization
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [DataContract]
    [ImmutableObject(true)]
    public struct StateKey<TData> : IEquatable<StateKey<TData>>
    {
        #region Constructors and Destructors

        /// <summary>
        /// The type name is computed from TData, so two keys built with the same version for the
        /// same type are equal whatever their ids.
        /// </summary>
        public StateKey(int version, Guid id)
        {
            this._rawKey = new StateKey(version, id, typeof(TData));
        }

        #endregion

        #region Fields

        [DataMember]
        private readonly StateKey _rawKey;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The conversion drops the type argument but not the type name, which the raw key already
        /// holds.
        /// </summary>
        public static implicit operator StateKey(StateKey<TData> stateKey)
        {
            return stateKey._rawKey;
        }

        /// <summary>
        /// Keeps version and id but computes a new type name from TNewType, so the result equals
        /// this key only if both types format to the same name.
        /// </summary>
        public StateKey<TNewType> ChangeType<TNewType>()
        {
            return new StateKey<TNewType>(this._rawKey.Version, this._rawKey.Id);
        }

        #endregion

        #region Methods

        public bool Equals(StateKey<TData> other)
        {
            return object.Equals(this._rawKey, other._rawKey);
        }

        public override int GetHashCode()
        {
            return this._rawKey.GetHashCode();
        }

        public override string ToString()
        {
            return this._rawKey.ToString();
        }

        #endregion
    }
}
