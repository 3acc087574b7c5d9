/*
 * Keeps window names per UiKey in two sets, running and saved. Coerce calls return a string, Try
 * calls report success as a bool, and each set can be deleted from.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    public interface IWindowsTitleRegistry
    {
        string CoerceAndSetSaved(UiKey id, string name);

        string CoerceAndSetRunning(UiKey id, string name);

        bool IsValid(UiKey id, string name);

        string GetUniqueName(UiKey id, string name);

        bool TrySetRunning(UiKey id, string name);

        bool TrySetSaved(UiKey id, string name);

        void DeleteRunning(UiKey id);

        void DeleteSaved(UiKey id);

        void Save(UiKey id);

        void EnableRegistry();

        void Clear();
    }
}
