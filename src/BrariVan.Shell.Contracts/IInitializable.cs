/*
 * Marks a type that does its setup through a parameterless Initialize call.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IInitializable
    {
        void Initialize();
    }
}
