/*
 * Immutable, string-backed identifier used for regions, components, factories and parts. The
 * default value, also exposed as Empty, holds a null string and reports IsEmpty. Create builds a
 * key from a new GUID, a given GUID, or a given string checked by Guard.ArgumentIsNotEmpty.
 * Equality and hashing follow ordinal comparison of the string, so two keys made from the same
 * GUID compare equal.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity {
    [DataContract( Name = "key", Namespace = "autobahn" )]
    [Serializable]
    [ImmutableObject( true )]
    public struct UiKey : IEquatable< UiKey > {
        public static readonly UiKey Empty = new UiKey();

        [DataMember( Name = "value", IsRequired = true, Order = 0 )]
        private readonly String _value;


        private UiKey( String value ) {
            this._value = value;
        }


        public Boolean IsEmpty {
            get {
                return this._value == null;
            }
        }


        public static UiKey Create() {
            return new UiKey( Guid.NewGuid().ToString() );
        }


        public static UiKey Create( String value ) {
            Guard.ArgumentIsNotEmpty( value, "value" );

            return new UiKey( value );
        }


        public static UiKey Create( Guid value ) {
            return new UiKey( value.ToString() );
        }


        public static Boolean operator ==( UiKey left, UiKey right ) {
            return left.Equals( right );
        }


        public static Boolean operator !=( UiKey left, UiKey right ) {
            return !left.Equals( right );
        }


        public Boolean Equals( UiKey other ) {
            return String.Equals( this._value, other._value );
        }


        public override Boolean Equals( Object obj ) {
            return obj is UiKey && this.Equals( ( UiKey )obj );
        }


        public override Int32 GetHashCode() {
            // Empty keys hash to 0, which keeps hashing consistent with all empty keys being
            // equal.
            return this._value != null ? this._value.GetHashCode() : 0;
        }


        public override String ToString() {
            // Returns null for an empty key.
            return this._value;
        }
    }
}
