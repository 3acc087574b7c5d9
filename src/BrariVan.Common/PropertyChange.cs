/*
 * Value-type identifiers for a property change pair an integer change id with a property name, and
 * both types convert implicitly to that name so they can be passed where a string is expected.
 * Equality and hashing use only the id and the name. WithValue turns a PropertyChange into a
 * PropertyChange<T> with the same id and name plus a value.
 */
using System;

namespace BrariVan.Common
{
    public struct PropertyChange : IEquatable<PropertyChange>
    {
        /// <summary>
        /// All has change id 0 and an empty name, and it equals only changes built with those same
        /// two values.
        /// </summary>
        public static readonly PropertyChange All = new PropertyChange(0, string.Empty);
        private readonly int _changeId;

        public PropertyChange(int changeId, string propertyName) : this()
        {
            _changeId = changeId;
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        /// <summary>
        /// The conversion yields just the name, and the change id is dropped.
        /// </summary>
        public static implicit operator string(PropertyChange change)
        {
            return change.PropertyName;
        }

        public static bool operator ==(PropertyChange left, PropertyChange right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PropertyChange left, PropertyChange right)
        {
            return !left.Equals(right);
        }

        public bool Equals(PropertyChange other)
        {
            // Static object.Equals compares the names, so a null name on either side does not
            // throw, and two null names count as equal.
            return other._changeId == _changeId
                && Equals(other.PropertyName, PropertyName);
        }

        /// <summary>
        /// The value is attached to a new struct, and this instance is unchanged.
        /// </summary>
        public PropertyChange<TValue> WithValue<TValue>(TValue value)
        {
            return new PropertyChange<TValue>(_changeId, PropertyName, value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // The exact-type check means a boxed PropertyChange<T> never equals a PropertyChange,
            // even with the same id and name.
            if (obj.GetType() != (typeof(PropertyChange))) return false;
            return Equals((PropertyChange)obj);
        }

        public override int GetHashCode()
        {
            return Helpers.HashCodeHelper.GetHashCode(_changeId, PropertyName);
        }
    }

    public struct PropertyChange<T>
    {
        private readonly int _changeId;

        public PropertyChange(int changeId, string propertyName, T value)
            : this()
        {
            _changeId = changeId;
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }

        public T Value { get; private set; }

        public static implicit operator string(PropertyChange<T> change)
        {
            return change.PropertyName;
        }

        public static bool operator ==(PropertyChange<T> left, PropertyChange<T> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PropertyChange<T> left, PropertyChange<T> right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Value is not compared, so two changes with the same id and name but different values are
        /// equal; GetHashCode ignores Value as well.
        /// </summary>
        public bool Equals(PropertyChange<T> other)
        {
            return other._changeId == _changeId
                && Equals(other.PropertyName, PropertyName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj.GetType() != (typeof(PropertyChange<T>))) return false;
            return Equals((PropertyChange<T>)obj);
        }

        public override int GetHashCode()
        {
            return Helpers.HashCodeHelper.GetHashCode(_changeId, PropertyName);
        }
    }
}
