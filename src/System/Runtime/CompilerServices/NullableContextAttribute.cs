/*
 * Internal attribute giving a default nullability byte for a type, method, interface or delegate.
 * C# looks for this exact name in metadata, so positions without their own NullableAttribute
 * inherit this default.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CA1019 // Define accessors for attribute arguments
#nullable disable // generated code
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(
      global::System.AttributeTargets.Class
        | global::System.AttributeTargets.Struct
        | global::System.AttributeTargets.Method
        | global::System.AttributeTargets.Interface
        | global::System.AttributeTargets.Delegate,
      AllowMultiple = false,
      Inherited = false
    )]
    internal sealed class NullableContextAttribute : global::System.Attribute
    {
        /// <summary>
        /// The default nullability byte applied to the positions inside the annotated element.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte a) => this.Flag = a;
    }
#nullable restore
}
