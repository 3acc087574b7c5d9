/*
 * A unit type that carries no data: every Nothing equals every other Nothing, hashes to 0 and
 * prints as (Nothing). This lets it serve as a generic argument where a result has no content.
 */
using System;

namespace BrariVan.Common {
    [Serializable]
    public struct Nothing : IEquatable<Nothing> {
        private static readonly Nothing DefaultValue = new Nothing();

        public static Nothing Default => DefaultValue;

        public static bool operator ==(Nothing first, Nothing second) {
            return true;
        }

        public static bool operator !=(Nothing first, Nothing second) {
            return false;
        }

        public bool Equals(Nothing other) {
            return true;
        }

        public override bool Equals(object obj) {
            // A boxed comparison is true only against another Nothing; any other object, including
            // null, gives false.
            return obj is Nothing;
        }

        public override int GetHashCode() {
            return 0;
        }

        public override string ToString() {
            return "(Nothing)";
        }
    }
}
