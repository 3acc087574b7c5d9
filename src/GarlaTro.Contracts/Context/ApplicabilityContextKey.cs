/*
 * An immutable key that pairs an applicability kind with a non-null string. Two keys are equal
 * only when both the kind and the string match, and the hash combines the string's hash with the
 * kind's integer value, so equal keys hash alike.
 */
using System;

using BrariVan.Common;
using BrariVan.Common.Helpers;

#pragma warning disable 660,661

namespace GarlaTro.Contracts.Context
{
    public struct ApplicabilityContextKey : IEquatable<ApplicabilityContextKey>
    {
        readonly string _value;
        readonly ApplicabilityContextKeyType _type;

        public ApplicabilityContextKey(ApplicabilityContextKeyType type, string value)
        {
            Guard.ArgumentIsNotNull(value, "value");

            _type = type;
            _value = value;
        }

        public ApplicabilityContextKeyType Type
        {
            get { return _type; }
        }

        public string Value
        {
            get { return _value; }
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.CombineHashCode(_value.GetHashCode(), (int)Type);
        }

        public bool Equals(ApplicabilityContextKey other)
        {
            // Strings are compared with ordinal equality, so keys whose values differ only by case
            // are not equal.
            return other.Type == Type && other.Value == Value;
        }
    }
}
