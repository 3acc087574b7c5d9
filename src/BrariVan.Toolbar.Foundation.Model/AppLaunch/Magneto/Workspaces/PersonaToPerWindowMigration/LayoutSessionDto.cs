namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
    /// <summary>
    /// The "Saved" node under a stored layout's "Layout" node.
    /// </summary>
    internal class LayoutSessionDto<T>
    {
        public LayoutSessionDto(T saved)
        {
            Saved = saved;
        }

        public T Saved { get; }
    }
}
