using System;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Allows you to obtain the method or property name of the caller to the method.
    /// </summary>
    /// <remarks>
    /// Backport from .NET framework 4.5 - https://msdn.microsoft.com/library/system.runtime.compilerservices.callermembernameattribute.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerMemberNameAttribute : Attribute
    {
    }
}
