using System;
using BrariVan.Common.Helpers;

namespace BrariVan.Common
{
    /// <summary>
    /// Represents a range of values.
    /// </summary>
    public class Range<T> : IEquatable<Range<T>> where T : IComparable<T>
    {
        private readonly T _lowerBound;
        private readonly T _upperBound;

        /// <summary>
        /// Initializes a new instance of the <see cref="Range{T}"/> class.
        /// </summary>
        /// <param name="lower">The lower.</param>
        /// <param name="upper">The upper.</param>
        public Range(T lower, T upper)
        {
            _lowerBound = lower;
            _upperBound = upper;
        }

        /// <summary>
        /// Gets the upper.
        /// </summary>
        /// <value>The upper.</value>
        public T Upper
        {
            get { return _upperBound; }
        }

        /// <summary>
        /// Gets the lower.
        /// </summary>
        /// <value>The lower.</value>
        public T Lower
        {
            get { return _lowerBound; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Range{T}"/> instances are considered equal.
        /// </summary>
        public static bool operator ==(Range<T> left, Range<T> right)
        {
            // Uses the static object.Equals, so two null ranges compare equal and a null and a
            // non-null range compare unequal.
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Range{T}"/> instances are not considered equal.
        /// </summary>
        public static bool operator !=(Range<T> left, Range<T> right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns true if the value is in the range, inclusive of the bounds.
        /// </summary>
        public bool IsInRangeInclusive(T value)
        {
            // Both bounds count as inside. For Range(1, 5), the values 1 and 5 return true here
            // and false in IsInRangeExclusive.
            return value.CompareTo(_lowerBound) >= 0 && value.CompareTo(_upperBound) <= 0;
        }

        /// <summary>
        /// Returns true if the value is in the range, exclusive of the bounds.
        /// </summary>
        public bool IsInRangeExclusive(T value)
        {
            return value.CompareTo(_lowerBound) > 0 && value.CompareTo(_upperBound) < 0;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Range(1, 5) gives "1 - 5".
            return string.Format("{0} - {1}", _lowerBound, _upperBound);
        }

        #region Equality members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(Range<T> other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The bounds are compared with object.Equals, not CompareTo, so equality follows T's
            // Equals.
            return Equals(other._lowerBound, _lowerBound) && Equals(other._upperBound, _upperBound);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type must match exactly, so an instance of a derived type never equals a
            // Range<T>.
            if (obj.GetType() != typeof (Range<T>)) return false;
            return Equals((Range<T>) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal ranges give equal hash
            // codes.
            return HashCodeHelper.GetHashCode(_lowerBound, _upperBound);
        }

        #endregion
    }
}
