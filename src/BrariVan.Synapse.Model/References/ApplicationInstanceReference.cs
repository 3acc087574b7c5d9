/*
 * Identifies one running instance of an application, optionally tied to a broker. Equality
 * requires the same application and instance number, and treats a missing broker on either side as
 * matching any broker.
 */
using BrariVan.Synapse.Helpers;

namespace BrariVan.Synapse.Model.References
{
    public sealed class ApplicationInstanceReference : IApplicationInstanceReference
    {
        public ApplicationInstanceReference(IApplicationReference application, int instance) : this(application, instance, null)
        {
        }

        public ApplicationInstanceReference(IApplicationReference application, int instance, IBrokerReference broker)
        {
            Application = application;
            Instance = instance;
            Broker = broker;
        }

        public IBrokerReference Broker { get; private set; }

        public IApplicationReference Application { get; private set; }

        public int Instance { get; private set; }

        /// <summary>
        /// Instance number 0 marks the default instance.
        /// </summary>
        public bool IsDefault { get { return Instance == 0; } }

        public bool Equals(IApplicationInstanceReference other)
        {
            if (other == null)
            {
                return false;
            }

            // A null broker on either side matches. Only when both are set are they compared, for
            // example through BrokerReference, which compares by Id alone.
            var brokerMatches = (Broker == null || other.Broker == null) || Equals(Broker, other.Broker);
            return Application.Equals(other.Application) && Instance.Equals(other.Instance) && brokerMatches;
        }

        public override string ToString()
        {
            // A null broker formats as an empty string, for example "Sales.App.1#0-".
            return string.Format("{0}#{1}-{2}", Application, Instance, Broker);
        }

        public override bool Equals(object obj)
        {
            var other = obj as IApplicationInstanceReference;
            return (other != null && Equals(other));
        }

        public override int GetHashCode()
        {
            // The broker is left out of the hash because Equals ignores a null broker.
            return HashCodeHelper.Combine(Application.GetHashCode(), Instance);
        }
    }
}
