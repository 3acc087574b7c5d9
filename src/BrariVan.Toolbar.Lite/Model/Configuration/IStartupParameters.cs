/*
 * Holds the raw command-line arguments and a default location for startup.
 */
namespace BrariVan.Toolbar.Lite.Model.Configuration
{
    public interface IStartupParameters
    {
        string[] CommandLineArguments { get; }
        string DefaultLocation { get; }
    }
}
