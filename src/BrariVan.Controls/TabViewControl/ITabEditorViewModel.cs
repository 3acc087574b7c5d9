namespace BrariVan.Controls.TabViewControl
{
    /// <summary>
    /// The tab whose title is being edited, as a tab strip's TabEditor holds it (a docked tab's
    /// model while its title is edited, else null).
    /// </summary>
    public interface ITabEditorViewModel
    {
    }
}
