/*
 * Reports whether logging is initialized and supplies the log directory path.
 */
namespace BrariVan.Shell.Contracts
{
    public interface ILogEnvironment
    {
        bool IsInitialized { get; }

        string GetLogDirectory();
    }
}
