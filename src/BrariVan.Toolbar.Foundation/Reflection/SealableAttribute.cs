using System;

namespace BrariVan.Toolbar.Foundation.Reflection
{
    /// <summary>
    /// Marks a class that may be sealed; it changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SealableAttribute : Attribute
    {
    }
}
