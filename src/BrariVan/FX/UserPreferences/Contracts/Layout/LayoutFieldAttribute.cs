using System;

namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    /// <summary>
    /// Marks a property that the layout serializer writes into a layout section; Name is the stored
    /// name (the property name when empty), DefaultValue is read back when nothing was stored (a
    /// string is converted to the property's type).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class LayoutFieldAttribute : Attribute
    {
        public string Name { get; set; }

        public object DefaultValue { get; set; }
    }
}
