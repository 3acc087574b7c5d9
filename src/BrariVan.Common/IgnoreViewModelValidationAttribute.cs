/*
 * Declares a marker attribute that may be placed once on a property.
 */
using System;

namespace BrariVan.Common
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class IgnoreViewModelValidationAttribute : Attribute
    {
    }
}
