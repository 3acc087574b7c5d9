using System;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// The sides of a thickness that ThicknessCutConverter sets to zero; sides can be combined.
    /// </summary>
    [Flags]
    public enum ThicknessCutMode
    {
        None = 0,
        OmitLeft = 1,
        OmitTop = 2,
        OmitRight = 4,
        OmitBottom = 8
    }
}
