/*
 * Describes the runtime environment through a test flag and a display name.
 */
namespace BrariVan.Shell.Contracts.Applications
{
    public interface IApplicationEnvironmentDescriptor
    {
        bool IsTest { get; }
        string DisplayName { get; }
    }
}
