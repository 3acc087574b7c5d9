namespace GarlaTro.UI.Contracts.Layout
{
    using BrariVan.Shell.Contracts.Modularity;

    /// <summary>
    /// A saved layout that is listed in the menu.
    /// </summary>
    public interface ILayoutMenuEntryDto
    {
        UiKey Id { get; }

        string Name { get; }
    }
}
