namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// A window title and whether it was generated rather than taken from a component.
    /// </summary>
    internal sealed class GenerateTitleResult
    {
        public GenerateTitleResult(string title, bool generated)
        {
            Title = title;
            Generated = generated;
        }

        public string Title { get; }

        public bool Generated { get; }
    }
}
