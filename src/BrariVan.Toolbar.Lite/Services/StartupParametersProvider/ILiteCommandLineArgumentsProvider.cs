/*
 * Exposes the Lite-specific parsed arguments alongside the general ICommandLineArguments under
 * ToolbaArguments.
 */
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    public interface ILiteCommandLineArgumentsProvider
    {
        ILiteCommandLineArguments LiteCommandLineArguments { get; }
        ICommandLineArguments ToolbaArguments { get; }
    }
}
