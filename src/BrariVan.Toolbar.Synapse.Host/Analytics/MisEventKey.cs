/*
 * Holds ten string fields describing an action, its source, its target and a result, and decides
 * whether two keys are equal entirely by a combined hash. GetHashCode folds the fields together,
 * the private Equals compares two such hashes, and the == and != operators route through Equals.
 */
using System;

namespace BrariVan.Toolbar.Synapse.Host.Analytics
{
    internal class MisEventKey
    {
        public string ActionType { get; set; }
        public string Action { get; set; }
        public string ActionVersion { get; set; }
        public string IntSrc { get; set; }
        public string IntSrcVersion { get; set; }
        public string IntSrcAppKey { get; set; }
        public string IntTrg { get; set; }
        public string IntTrgVersion { get; set; }
        public string IntTrgAppKey { get; set; }
        public string Res { get; set; }

        public override bool Equals(object obj)
        {
            return obj is MisEventKey && Equals((MisEventKey)obj);
        }

        private bool Equals(MisEventKey other)
        {
            // Two keys are equal exactly when their hash codes match. A null other gives a null
            // int?, which never equals this key's hash.
            return Equals(GetHashCode(), other?.GetHashCode());
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field's invariant-culture hash, or 0 for null, is folded in by multiplying
                // by 397 and XOR-ing, and unchecked lets the product wrap. With only ActionType
                // set to a value hashing to h, the result is h multiplied by 397 nine times,
                // wrapped to 32 bits.
                var hashCode = (ActionType != null ? StringComparer.InvariantCulture.GetHashCode(ActionType) : 0);
                hashCode = (hashCode * 397) ^ (Action != null ? StringComparer.InvariantCulture.GetHashCode(Action) : 0);
                hashCode = (hashCode * 397) ^ (ActionVersion != null ? StringComparer.InvariantCulture.GetHashCode(ActionVersion) : 0);
                hashCode = (hashCode * 397) ^ (IntSrc != null ? StringComparer.InvariantCulture.GetHashCode(IntSrc) : 0);
                hashCode = (hashCode * 397) ^ (IntSrcVersion != null ? StringComparer.InvariantCulture.GetHashCode(IntSrcVersion) : 0);
                hashCode = (hashCode * 397) ^ (IntSrcAppKey != null ? StringComparer.InvariantCulture.GetHashCode(IntSrcAppKey) : 0);
                hashCode = (hashCode * 397) ^ (IntTrg != null ? StringComparer.InvariantCulture.GetHashCode(IntTrg) : 0);
                hashCode = (hashCode * 397) ^ (IntTrgVersion != null ? StringComparer.InvariantCulture.GetHashCode(IntTrgVersion) : 0);
                hashCode = (hashCode * 397) ^ (IntTrgAppKey != null ? StringComparer.InvariantCulture.GetHashCode(IntTrgAppKey) : 0);
                hashCode = (hashCode * 397) ^ (Res != null ? StringComparer.InvariantCulture.GetHashCode(Res) : 0);
                return hashCode;
            }
        }

        public static bool operator ==(MisEventKey left, MisEventKey right)
        {
            // The object casts compare references, so this operator does not call itself. Two
            // nulls are equal, and a null on just one side is not.
            if ((object)left != null)
            {
                return left.Equals(right);
            }

            return (object)right == null;
        }

       public static bool operator !=(MisEventKey left, MisEventKey right)
        {
            return !(left == right);
        }
    }
}
