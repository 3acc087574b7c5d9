/*
 * Exposes the machine name, so code reads it through an interface.
 */
namespace BrariVan.Toolbar.Foundation.Model
{
    public interface ISystemEnvironment
    {
        string MachineName { get; }
    }
}
