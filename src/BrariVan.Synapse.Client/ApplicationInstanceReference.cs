/*
 * Identifies one instance of an application, optionally on a broker, and converts between that
 * value and the text form "application#instance@broker". Both constructors that take parts and the
 * parsing constructor end in Initialize, which rejects a negative instance number. ToString leaves
 * out instance 0 and a missing broker, the same defaults the parser uses when those segments are
 * absent. Equality and hashing use the application, instance and broker together.
 */
namespace BrariVan.Synapse.Client
{
    using System;

    public sealed class ApplicationInstanceReference : IEquatable<ApplicationInstanceReference>
    {
        private ApplicationReference application;

        /// <summary>
        /// Instance defaults to 0, the default instance, and broker is null, so the reference is
        /// local; all checks happen in the three-argument constructor.
        /// </summary>
        public ApplicationInstanceReference(ApplicationReference application, int instance = 0) : this(application, instance, broker: null)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application", "[NullGuard] application is null.");
            }
        }

        public ApplicationInstanceReference(ApplicationReference application, int instance, BrokerReference broker)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application", "[NullGuard] application is null.");
            }

            this.Initialize(application, instance, broker);
        }

        /// <summary>
        /// Splits on '@' first, then splits the part before it on '#': "App#12@host" gives
        /// application "App", instance 12 and a broker built from "host"; "App" alone gives
        /// instance 0 and no broker.
        /// </summary>
        public ApplicationInstanceReference(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "[NullGuard] str is null.");
            }

            try
            {
                var splittedByAddress = str.Split('@');
                var splittedByInstance = splittedByAddress[0].Split('#');
                var application = new ApplicationReference(splittedByInstance[0]);
                // An instance text that is not an integer makes int.Parse throw, and the catch
                // below rewraps that exception.
                var instance = splittedByInstance.Length == 1 ? 0 : int.Parse(splittedByInstance[1]);
                // Only the text between the first and second '@' is used, so in "a@b@c" the
                // segment "c" is dropped.
                var broker = splittedByAddress.Length == 1 ? null : new BrokerReference(splittedByAddress[1]);

                this.Initialize(application, instance, broker);
            }
            catch (Exception exc)
            {
                throw new ArgumentException("Wrong format. Expected format examples: \"BrariVan.FX.1#12@brokerhost.example:4C6296C3-A089-4BB4-AEB6-829E475CFCD9\" \"BrariVan.FX.1#12\" or \"BrariVan.FX.1\"", "str", exc);
            }
        }

        public ApplicationReference Application
        {
            get
            {
                return this.application ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationReference BrariVan.Synapse.Client.ApplicationInstanceReference::Application()' is null.");
            }

            private set
            {
                this.application = value;
            }
        }

        /// <summary>
        /// Initialize keeps this value at zero or above.
        /// </summary>
        public int Instance { get; private set; }

        public BrokerReference Broker { get; private set; }

        public bool IsDefaultInstance
        {
            get
            {
                return this.Instance == 0;
            }
        }

        /// <summary>
        /// Because negative numbers are rejected, this is true exactly when Instance is greater
        /// than zero.
        /// </summary>
        public bool IsOnlineInstance
        {
            get
            {
                return !this.IsDefaultInstance;
            }
        }

        /// <summary>
        /// A non-null broker marks the instance as remote; without one it is treated as local.
        /// </summary>
        public bool IsRemoteInstance
        {
            get
            {
                return this.Broker != null;
            }
        }

        public static bool operator ==(
            ApplicationInstanceReference left,
            ApplicationInstanceReference right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(
            ApplicationInstanceReference left,
            ApplicationInstanceReference right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Instance 0 prints without "#0", so a reference parsed from "App#0" prints as "App".
            return string.Format("{0}{1}{2}", this.Application, this.Instance == 0 ? string.Empty : "#" + this.Instance, this.Broker == null ? string.Empty : "@" + this.Broker) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.ApplicationInstanceReference::ToString()' is null.");
        }

        public bool Equals(ApplicationInstanceReference other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this,other))
            {
                return true;
            }

            // The broker is compared with object.Equals, so two references without a broker match,
            // but a local reference never equals a remote one.
            return Equals(this.Application, other.Application) && this.Instance == other.Instance && Equals(this.Broker, other.Broker);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ApplicationInstanceReference && this.Equals((ApplicationInstanceReference)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.Application != null ? this.Application.GetHashCode() : 0;
                // Instance is XOR-ed in directly; only the application and broker hashes are
                // guarded for null.
                return (((hashCode * 397) ^ this.Instance) * 397) ^ (this.Broker != null ? this.Broker.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// The instance check runs before any field is set, so a rejected number leaves no field
        /// assigned.
        /// </summary>
        private void Initialize(ApplicationReference application, int instance, BrokerReference broker = null)
        {
            if (instance < 0)
            {
                throw new ArgumentException("Instance number must be non-negative", "instance");
            }

            this.Application = application;
            this.Instance = instance;
            this.Broker = broker;
        }
    }
}
