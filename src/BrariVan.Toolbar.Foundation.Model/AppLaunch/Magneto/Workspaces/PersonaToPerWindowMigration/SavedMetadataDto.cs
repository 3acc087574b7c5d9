namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
    /// <summary>
    /// The saved layout's "Name" value, read back from Layout/Saved/Name.
    /// </summary>
    internal class SavedMetadataDto<T>
    {
        public SavedMetadataDto(T name)
        {
            Name = name;
        }

        public T Name { get; }
    }
}
