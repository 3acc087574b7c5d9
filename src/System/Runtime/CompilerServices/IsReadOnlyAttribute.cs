/*
 * Internal marker attribute for classes, structs, parameters, properties and return values, usable
 * once per target and not inherited. C# uses an attribute with this name in metadata to flag
 * readonly structs and in parameters, and defining it here lets the assembly carry it.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CA1801 // Remove unused parameter
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Class
            | global::System.AttributeTargets.Struct
            | global::System.AttributeTargets.Parameter
            | global::System.AttributeTargets.Property
            | global::System.AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)
    ]
    internal sealed class IsReadOnlyAttribute : global::System.Attribute { }
#pragma warning restore CA1801 // Remove unused parameter
}
