using System;

namespace BrariVan.Common
{
    /// <summary>
    /// Marks a parameter that must not be null; the method checks it with Guard.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class IntroduceNotNullCheckAttribute : Attribute
    {
    }
}
