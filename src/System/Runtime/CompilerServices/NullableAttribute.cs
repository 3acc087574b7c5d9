/*
 * Internal attribute holding nullability bytes for classes, members, parameters, return values and
 * generic parameters. C# records nullable reference annotations in metadata through an attribute
 * of this exact name and namespace, so this type is matched by name rather than by assembly.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CA1019 // Define accessors for attribute arguments
#nullable disable // generated code
#pragma warning disable CA1801// Remove unused parameter
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(
      global::System.AttributeTargets.Class
        | global::System.AttributeTargets.Property
        | global::System.AttributeTargets.Field
        | global::System.AttributeTargets.Event
        | global::System.AttributeTargets.Parameter
        | global::System.AttributeTargets.ReturnValue
        | global::System.AttributeTargets.GenericParameter,
      AllowMultiple = false,
      Inherited = false
    )]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        /// <summary>
        /// One byte per type position in a signature.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// The single-byte form wraps the value in a one-element array, so readers always get an
        /// array from NullableFlags.
        /// </summary>
        public NullableAttribute(byte a) => this.NullableFlags = new byte[] { a };

        public NullableAttribute(byte[] a) => this.NullableFlags = a;
    }
#pragma warning restore CA1801 // Remove unused parameter
#nullable restore
}
