/*
 * Module-level internal attribute, allowed once per module, whose integer records which version of
 * C# ref safety rules the module was built under.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CA1801 // Remove unused parameter
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(
      global::System.AttributeTargets.Module,
      AllowMultiple = false,
      Inherited = false
    )]
    internal sealed class RefSafetyRulesAttribute : global::System.Attribute
    {
        /// <summary>
        /// Set only through the constructor and read-only afterwards.
        /// </summary>
        public int Version { get; }

        public RefSafetyRulesAttribute(int a) => this.Version = a;
    }
#pragma warning restore CA1801 // Remove unused parameter
}
