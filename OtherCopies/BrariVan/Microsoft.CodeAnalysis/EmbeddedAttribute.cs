#pragma warning disable 1591

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the compiler can emit this type into the consuming assembly if the consuming project
    /// opts into the feature.  If unused, the type is elided from the resulting output.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}

#pragma warning restore
