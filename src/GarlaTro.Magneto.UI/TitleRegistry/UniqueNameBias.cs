namespace GarlaTro.Magneto.UI.TitleRegistry
{
    /// <summary>
    /// Which of a window's own titles (running or saved) a new name is made unique against.
    /// </summary>
    internal enum UniqueNameBias
    {
        Running,
        Saved
    }
}
