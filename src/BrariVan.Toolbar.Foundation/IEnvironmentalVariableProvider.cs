/*
 * Looks up an environment variable by name through a single method.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface IEnvironmentalVariableProvider
    {
        string GetEnvironmentVariable(string variableName);
    }
}
