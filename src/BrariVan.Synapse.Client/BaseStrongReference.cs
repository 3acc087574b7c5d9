/*
 * Holds an identifier made of a dotted namespace, a name and a positive version, written as
 * "<namespace>.<name>.<version>". Both constructors pass through Initialize, which checks all
 * three parts before assigning any, so every constructed instance has a non-blank Namespace and
 * Name and a Version above zero. Equality and hashing compare all three parts. ToString writes the
 * same dotted form the string constructor reads, so a valid reference round-trips.
 */
namespace BrariVan.Synapse.Client {
    using System;
    using System.Linq;

    public abstract class BaseStrongReference : IEquatable<BaseStrongReference> {
        private string _namespace;
        private string _name;

        /// <summary>
        /// The last two dot-separated segments become the name and the version, and everything
        /// before them becomes the namespace. For example, "Shop.Sales.Order.3" gives namespace
        /// "Shop.Sales", name "Order" and version 3.
        /// </summary>
        protected BaseStrongReference(string fullName) {
            try {
                string[] parts = fullName.Split('.');
                if (parts.Length < 3) {
                    throw new ArgumentException("<Namespace>.<Name>.<Version> format expected");
                }

                string @namespace = string.Join(".", parts.Take(parts.Length - 2));
                string name = parts[parts.Length - 2];
                int version = int.Parse(parts[parts.Length - 1]);
                Initialize(@namespace, name, version);
            } catch (Exception ex) {
                throw new ArgumentException(string.Format("Cannot parse '{0}' as strong reference", fullName), ex);
            }
        }

        protected BaseStrongReference(string @namespace, string name, int version) {
            Initialize(@namespace, name, version);
        }

        public string Namespace {
            get { return _namespace ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.BaseStrongReference::Namespace()' is null."); }
            private set { _namespace = value; }
        }

        public string Name {
            get { return _name ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.BaseStrongReference::Name()' is null."); }
            private set { _name = value; }
        }

        public int Version { get; private set; }

        public static bool operator ==(BaseStrongReference left, BaseStrongReference right) {
            return Equals(left, right);
        }

        public static bool operator !=(BaseStrongReference left, BaseStrongReference right) {
            return !Equals(left, right);
        }

        public override string ToString() {
            return string.Format("{0}.{1}.{2}", Namespace, Name, Version) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.BaseStrongReference::ToString()' is null.");
        }

        #region IEquatable<BaseStrongReference> Members

        public bool Equals(BaseStrongReference other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Namespace and name are compared ordinally and case-sensitively. This overload does
            // not compare runtime types, so instances of different derived classes with equal
            // parts are equal here.
            return string.Equals(Namespace, other.Namespace) && string.Equals(Name, other.Name) && Version == other.Version;
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            // This override requires the exact same runtime type. The == and != operators go
            // through the static object.Equals and then this override, so they treat different
            // derived types with equal parts as unequal.
            if (obj.GetType() != GetType()) {
                return false;
            }
            return Equals((BaseStrongReference)obj);
        }

        public override int GetHashCode() {
            return (((Namespace != null ? Namespace.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0)) * 397 ^ Version;
        }

        #endregion IEquatable<BaseStrongReference> Members

        /// <summary>
        /// Every argument is checked before any is assigned, so a failed check never leaves a
        /// partly set instance. A whitespace-only namespace or name is rejected, and so is a
        /// version of zero or less.
        /// </summary>
        private void Initialize(string @namespace, string name, int version) {
            if (string.IsNullOrWhiteSpace(@namespace)) {
                throw new ArgumentException("Namespace should be non-empty", "namespace");
            }
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("Name should be non-empty", "name");
            }
            if (version <= 0) {
                throw new ArgumentOutOfRangeException("version", version, "Version must be greater than 0");
            }

            Name = name;
            Namespace = @namespace;
            Version = version;
        }
    }
}
