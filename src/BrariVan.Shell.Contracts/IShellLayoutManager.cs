/*
 * Loads and saves shell layout through an ILayoutSection.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IShellLayoutManager
    {
        void Load(ILayoutSection section);
        void Save(ILayoutSection section);
    }
}
