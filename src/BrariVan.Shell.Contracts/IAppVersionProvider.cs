/*
 * Supplies the application's version as a string through a single method.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IAppVersionProvider
    {
        string GetApplicationVersion();
    }
}
