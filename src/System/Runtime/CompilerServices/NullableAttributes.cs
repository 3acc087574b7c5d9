/*
 * Declares System.Runtime.CompilerServices.NullableAttribute inside this assembly. C# nullable
 * annotations are recorded in metadata through an attribute with this name, one byte flag per type
 * position.
 */
using System;

#pragma warning disable
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// The single-byte form wraps one flag in a one-element array, applying the same flag to
        /// the whole annotated type.
        /// </summary>
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }

        /// <summary>
        /// The array form keeps the caller's array reference as is, holding one flag per position
        /// in the annotated type.
        /// </summary>
        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }
}
