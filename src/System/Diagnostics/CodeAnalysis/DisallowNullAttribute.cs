namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Compiler nullability attribute (declared by newer frameworks, not by .NET Framework 4.8): a
    /// null is not allowed in the parameter, field or property it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
    public sealed class DisallowNullAttribute : Attribute
    {
    }
}
