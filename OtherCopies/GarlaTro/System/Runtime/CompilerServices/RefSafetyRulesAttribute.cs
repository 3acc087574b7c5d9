/*
 * Module-level attribute, applied at most once per module, that only stores the integer passed to
 * its constructor.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, Inherited = false, AllowMultiple = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Holds exactly the constructor argument, unchanged.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int i)
        {
            Version = i;
        }
    }
}
