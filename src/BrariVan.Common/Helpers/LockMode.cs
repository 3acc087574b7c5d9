namespace BrariVan.Common.Helpers
{
    /// <summary>
    /// The mode a <see cref="LockTracker"/> holds a reader/writer lock in.
    /// </summary>
    internal enum LockMode
    {
        Reader,
        Writer,
        UpgradableReader,
    }
}
