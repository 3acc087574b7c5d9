/*
 * Identifies a cached evaluator by the source's runtime Type and a path string, so the same path
 * on different types gets different evaluators.
 */
using System;

using BrariVan.Common.Helpers;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal struct EvaluatorKey : IEquatable<EvaluatorKey>
    {
        private readonly Type _type;
        private readonly string _propertyName;


        public EvaluatorKey(Type type, string propertyName)
        {
            _type = type;
            _propertyName = propertyName;
        }


        public static bool operator ==(EvaluatorKey left, EvaluatorKey right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EvaluatorKey left, EvaluatorKey right)
        {
            return !left.Equals(right);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return (obj is EvaluatorKey) && Equals((EvaluatorKey)obj);
        }

        public bool Equals(EvaluatorKey other)
        {
            // Types compare by reference and paths by ordinal string equality; two null paths
            // match, while a null path and an empty path do not.
            return (_type == other._type) && (_propertyName == other._propertyName);
        }

        public override int GetHashCode()
        {
            // Both fields feed the hash, so equal keys always give equal hashes.
            return HashCodeHelper.GetHashCode(_type, _propertyName);
        }
    }
}
