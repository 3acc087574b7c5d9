namespace BrariVan.Infrastructure.Contracts.Printing
{
    /// <summary>
    /// Represents the orientation of the printed page.
    /// </summary>
    public enum PrintingPageOrientation
    {
        /// <summary>
        /// Printer default orientation.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Landscape orientation.
        /// </summary>
        Landscape = 1,

        /// <summary>
        /// Portrait orientation.
        /// </summary>
        Portrait = 2
    }
}
