/*
 * Marker attribute, placed at most once on a class or struct, not inherited.
 */
namespace BrariVan.Common
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public class FullCoveredAttribute : Attribute
    {
        public FullCoveredAttribute()
        {
        }
    }
}
