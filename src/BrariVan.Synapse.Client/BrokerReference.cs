/*
 * Identifies a broker by a Guid plus a machine name. ToString writes the text form
 * "<machine>:<guid>" and the string constructor reads it back. Equality, both operators and the
 * hash code use only the Guid, so two references with the same Id and different machine names are
 * equal.
 */
namespace BrariVan.Synapse.Client {
    using System;

    public sealed class BrokerReference : IEquatable<BrokerReference> {
        private readonly Guid _id;
        private readonly string _machineName;

        public BrokerReference(Guid id, string machineName) {
            if (machineName == null) {
                throw new ArgumentNullException("machineName", "[NullGuard] machineName is null.");
            }
            _id = id;
            _machineName = machineName;
        }

        public BrokerReference(string str) {
            if (str == null) {
                throw new ArgumentNullException("str", "[NullGuard] str is null.");
            }
            // The string is split at its last ':', so a machine name that itself contains colons
            // stays whole. With no colon, the whole string is parsed as the Guid and the machine
            // name is empty. Guid.Parse throws a FormatException on a malformed id.
            int semicolonIndex = str.LastIndexOf(':');
            if (semicolonIndex < 0) {
                _id = Guid.Parse(str);
                _machineName = string.Empty;
            } else {
                _id = Guid.Parse(str.Substring(semicolonIndex + 1));
                _machineName = str.Substring(0, semicolonIndex);
            }
        }

        public Guid Id {
            get { return _id; }
        }

        public string MachineName {
            get { return _machineName ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.BrokerReference::MachineName()' is null."); }
        }

        public static bool operator ==(BrokerReference left, BrokerReference right) {
            return Equals(left, right);
        }

        public static bool operator !=(BrokerReference left, BrokerReference right) {
            return !Equals(left, right);
        }

        public bool Equals(BrokerReference other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return _id.Equals(other._id);
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return obj is BrokerReference && Equals((BrokerReference)obj);
        }

        public override int GetHashCode() {
            return _id.GetHashCode();
        }

        /// <summary>
        /// An empty machine name gives ":&lt;guid&gt;". The string constructor reads that back with
        /// an empty machine name, so the text form round-trips.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}:{1}", _machineName, _id) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.BrokerReference::ToString()' is null.");
        }
    }
}
