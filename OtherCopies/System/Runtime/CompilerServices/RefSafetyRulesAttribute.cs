/*
 * Module attribute storing a single integer Version set by its constructor; at most one per
 * module, never inherited.
 */
#pragma warning disable 1591

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;
        public RefSafetyRulesAttribute(int version) => this.Version = version;
    }
}
#pragma warning restore
