/*
 * Marker attribute for types; it holds no data, is not inherited, and applies at most once per
 * type.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
	internal sealed class EmbeddedAttribute : Attribute { }
}
