/*
 * Memberless marker attribute allowed on any target, excluded from coverage and skipped by the
 * debugger. The other attribute types here carry it.
 */
namespace Microsoft.CodeAnalysis
{
#pragma warning disable CA1801 // Remove unused parameter
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.AttributeUsage(global::System.AttributeTargets.All)]
    internal sealed class EmbeddedAttribute : global::System.Attribute { }
#pragma warning restore CA1801 // Remove unused parameter
}
