using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.TitleRegistry
{
    /// <summary>
    /// Keeps layout names unique (LayoutsTitleRegistry).
    /// </summary>
    public interface ILayoutsTitleRegistry
    {
        string GenerateNewTitle();

        string CoerceAndSetTitle(UiKey id, string name);

        bool IsValid(UiKey id, string name);

        string GetUniqueName(UiKey id, string name);

        bool TrySetName(UiKey id, string name);

        void Delete(UiKey id);
    }
}
