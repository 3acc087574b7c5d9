/*
 * Turns a raw string array of arguments into an ILiteCommandLineArguments.
 */
using BrariVan.Toolbar.Lite.Model.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    public interface ILiteCommandLineParametersParser
    {
        ILiteCommandLineArguments Parse(string[] args);
    }
}
