/*
 * Declares internal NullableAttribute and NullableContextAttribute types in
 * System.Runtime.CompilerServices, each restricted by AttributeUsage to one use per target and not
 * inherited. NullableAttribute stores its flags as a byte array, and NullableContextAttribute
 * stores a single byte.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : System.Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so one-flag and many-flag callers both
        /// read NullableFlags as an array.
        /// </summary>
        public NullableAttribute(byte t)
        {
            this.NullableFlags = new byte[] { t };
        }
        /// <summary>
        /// Stores the given array as it is.
        /// </summary>
        public NullableAttribute(byte[] t)
        {
            this.NullableFlags = t;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
        AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : System.Attribute
    {
        public NullableContextAttribute(byte t)
        {
            this.Flag = t;
        }
    }
}
