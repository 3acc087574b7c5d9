// Stand-in for NullGuard.Fody's NullGuardAttribute and ValidationFlags (namespace NullGuard).
using System;

namespace NullGuard
{
    /// <summary>Which values the null checks cover on the marked member.</summary>
    [Flags]
    public enum ValidationFlags
    {
        None = 0,
        Arguments = 2,
        ReturnValue = 8,
        NonPublic = 16
    }

    /// <summary>Sets which null checks apply to the marked member.</summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class NullGuardAttribute : Attribute
    {
        public NullGuardAttribute(ValidationFlags flags)
        {
        }
    }
}
