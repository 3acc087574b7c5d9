/*
 * Immutable value holding an Id, an Own flag and a Kind string, with value equality over all
 * three. Two instances with equal fields are therefore interchangeable as dictionary keys or set
 * members, and MakeCopy produces such an equal instance.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class PlexusContextDto
    {
        public string Id { get; }
        public bool Own { get; }
        public string Kind { get; }
        public PlexusContextDto(string id, bool own = false, string kind = "")
        {
            Id = id;
            Own = own;
            Kind = kind;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is PlexusContextDto loc)) return false;

            return this.Id == loc.Id && this.Own == loc.Own && this.Kind == loc.Kind;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares, so equal instances hash alike.
            // A null Id or Kind throws here.
            return Id.GetHashCode() ^ Own.GetHashCode() ^ Kind.GetHashCode();
        }

        public override string ToString()
        {
            return $"[{nameof(Id)}={Id},{nameof(Own)}={Own},{nameof(Kind)}={Kind}]";
        }

        public PlexusContextDto MakeCopy()
        {
            return new PlexusContextDto(Id, Own, Kind);
        }
    }
}
