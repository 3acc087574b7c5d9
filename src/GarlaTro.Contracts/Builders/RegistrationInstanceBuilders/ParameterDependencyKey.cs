/*
 * Identifies a constructor argument by its type and an optional name, for use as a dictionary key.
 * A null name marks an unnamed key, which never equals a named one.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using System;
    using BrariVan.Common.Helpers;

    internal struct ParameterDependencyKey : IEquatable<ParameterDependencyKey>
    {
        private readonly Type _parameterType;
        private readonly string _parameterName;

        public ParameterDependencyKey(Type parameterType)
            : this(parameterType, null)
        {
        }

        public ParameterDependencyKey(Type parameterType, string parameterName)
        {
            _parameterType = parameterType;
            _parameterName = parameterName;
        }

        public Type ParameterType
        {
            get
            {
                return _parameterType;
            }
        }

        public string ParameterName
        {
            get
            {
                return _parameterName;
            }
        }

        public override bool Equals(object obj)
        {
            return (obj is ParameterDependencyKey) && this.Equals((ParameterDependencyKey)obj);
        }

        public bool Equals(ParameterDependencyKey other)
        {
            // Types compare by reference and names by ordinal string equality, so a null name and
            // an empty name are different keys even though ToString prints both as the bare type.
            return (_parameterType == other._parameterType) && (_parameterName == other._parameterName);
        }

        public override int GetHashCode()
        {
            // Calls GetHashCode on the type directly, so a key with a null type, such as default,
            // cannot be hashed.
            return HashCodeHelper.Combine(_parameterType.GetHashCode(), _parameterName);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(_parameterName) ? _parameterType.ToString() : $"type - {_parameterType} name - {_parameterName}";
        }
    }
}
