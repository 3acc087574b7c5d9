/*
 * Identifies a broker by a Guid, with an optional machine name. Identity rests on the Guid alone:
 * equality, hashing and the text form all ignore the machine name.
 */
using System;

namespace BrariVan.Synapse.Model.References
{
    public sealed class BrokerReference : IBrokerReference
    {
        private readonly Guid _id;
        private readonly string _machineName;

        public BrokerReference(Guid id, string machineName)
        {
            _id = id;
            _machineName = machineName;
        }

        public BrokerReference(Guid id)
        {
            _id = id;
            _machineName = string.Empty; // Might not always be there
        }

        public Guid Id { get { return _id; } }

        public string MachineName { get { return _machineName; } }

        public bool Equals(IBrokerReference other)
        {
            if (other == null)
            {
                return false;
            }

            // This is a reference comparison, since the class defines no == operator. It serves
            // only as a shortcut before the Id test.
            if (this == other)
            {
                return true;
            }

            // Machine names are not compared, so the same Id with a different or empty machine
            // name still matches.
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // Any IBrokerReference implementation is accepted, not only this class, and it is
            // compared by Id.
            return obj is IBrokerReference && Equals((IBrokerReference)obj);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("<{0}>", Id);
        }
    }
}
