namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
    /// <summary>
    /// The "Layout" node of a stored PerWindow/{id} layout.
    /// </summary>
    internal class LayoutNameDto<T>
    {
        public LayoutNameDto(T layout)
        {
            Layout = layout;
        }

        public T Layout { get; }
    }
}
