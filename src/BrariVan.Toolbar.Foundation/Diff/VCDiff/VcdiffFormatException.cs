/*
 * Exception for malformed VCDIFF input; its constructors are internal, so only this assembly can
 * raise it, while any caller can catch it.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// Represents Vcdiff decoder exception.
    /// </summary>
    [Serializable]
    public class VcdiffFormatException : Exception
    {
        internal VcdiffFormatException(string message)
            : base(message)
        {
        }

        internal VcdiffFormatException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
