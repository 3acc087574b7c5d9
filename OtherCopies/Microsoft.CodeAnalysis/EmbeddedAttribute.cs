using System;

#pragma warning disable

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks embedded types.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
#pragma warning restore
