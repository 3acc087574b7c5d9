/*
 * Immutable pair of a workspace key and name, with a ToString that renders both as "Key: x, Name:
 * y".
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto
{
    public sealed class MagnetoWorkspaceDetails
    {
        public MagnetoWorkspaceDetails(UiKey key, string name)
        {
            this.Key = key;
            this.Name = name;
        }

        public UiKey Key { get; }
        public string Name { get; }

        public override string ToString()
        {
            return $"{nameof(Key)}: {Key}, {nameof(Name)}: {Name}";
        }
    }
}
