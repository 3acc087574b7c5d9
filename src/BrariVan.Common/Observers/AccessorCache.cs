/*
 * Caches Accessor instances so each property selector is compiled once per parent type, property
 * type and the name GetParameterName reads from the expression. The compiler delegate runs only
 * when that key is missing, though concurrent misses may each run it before a single result is
 * kept.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq.Expressions;
using BrariVan.Common.Helpers;

namespace BrariVan.Common.Observers
{
    internal class AccessorCache
    {
        private readonly ConcurrentDictionary<AccessorKey, Accessor> _accessorsByKey = new ConcurrentDictionary<AccessorKey, Accessor>();

        public Accessor GetAccessor(Expression expression, Func<MulticastDelegate> propertySelectorCompiler, Type parentType, Type propertyType)
        {
            Guard.ArgumentIsNotNull(propertySelectorCompiler, nameof(propertySelectorCompiler));

            var name = expression.GetParameterName();
            var accessorKey = new AccessorKey(parentType, propertyType, name);

            // The factory ignores its key argument and uses the name already read, so the
            // Accessor's name always equals the key's name.
            return _accessorsByKey.GetOrAdd(accessorKey, k => new Accessor(name, propertySelectorCompiler));
        }

        [DebuggerDisplay("{name} : {propertyType}")]
        private struct AccessorKey : IEquatable<AccessorKey>
        {
            private readonly Type _parentType;
            private readonly Type _propertyType;
            private readonly string _name;
            private readonly int _hashCode;

            public AccessorKey(Type parentType, Type propertyType, string name)
            {
                _parentType = parentType;
                _propertyType = propertyType;
                _name = name;
                _hashCode = HashCodeHelper.GetHashCode(parentType, propertyType, name);
            }

            public static bool operator ==(AccessorKey left, AccessorKey right) { return Equals(left, right); }

            public static bool operator !=(AccessorKey left, AccessorKey right) { return !Equals(left, right); }

            public bool Equals(AccessorKey other)
            {
                // Types are compared by reference and names ordinally, so names differing only in
                // case give different keys.
                return other._parentType == _parentType
                    && other._propertyType == _propertyType
                    && other._name.Equals(_name, StringComparison.Ordinal);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                // Only a boxed AccessorKey can be equal; any other object type yields false.
                return obj.GetType() == typeof(AccessorKey) && Equals((AccessorKey)obj);
            }

            public override int GetHashCode()
            {
                return _hashCode;
            }
        }
    }
}
