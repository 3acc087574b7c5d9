/*
 * Describes a location by four read-only strings: a subfolder, a region, a name and an environment
 * name without its suffix.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface IConnectedLocation
    {
        string LocationSubfolder { get; }

        string Region { get; }

        string Name { get; }

        string EnvironmentNameWithoutIntExtSuffix { get; }
    }
}
