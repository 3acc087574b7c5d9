/*
 * Wraps an optional value of any type in a serializable struct: a default instance has no value,
 * while one built with the constructor always reports HasValue as true, even when the value is
 * null. Callers read it through Value, which throws when the container is empty, or through the
 * GetValueOrDefault overloads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Common {
    [DataContract(Namespace = "WADK")]
    public struct Container<T> : IEquatable<Container<T>> {
        [DataMember(Name = "value", Order = 0)] private readonly T _value;

        [DataMember(Name = "hasValue", Order = 1)] private readonly bool _hasValue;

        public Container(T value) {
            _value = value;
            _hasValue = true;
        }

        public bool HasValue => _hasValue;

        public T Value {
            get {
                if (!_hasValue) {
                    throw new InvalidOperationException("Container does not have a value.");
                }

                return _value;
            }
        }

        public T GetValueOrDefault() {
            return _hasValue ? _value : default(T);
        }

        public T GetValueOrDefault(T defaultValue) {
            return _hasValue ? _value : defaultValue;
        }

        public override string ToString() {
            // Empty containers and containers holding null both print as an empty string, so
            // ToString cannot tell them apart.
            return _hasValue && _value != null ? _value.ToString() : string.Empty;
        }

        public bool Equals(Container<T> other) {
            return other._hasValue == _hasValue && EqualityComparer<T>.Default.Equals(other._value, _value);
        }

        public override int GetHashCode() {
            // An empty container and one holding null both hash to 0, although Equals treats them
            // as different because their HasValue flags differ.
            return _hasValue && _value != null ? _value.GetHashCode() : 0;
        }
    }
}
