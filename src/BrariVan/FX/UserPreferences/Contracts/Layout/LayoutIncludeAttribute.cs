using System;

namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    /// <summary>
    /// Names a type that a layout field (on the property) or every field of a class (on the class)
    /// may hold besides its declared type, under an alias that is stored with the value (the type's
    /// full name when no alias is given).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class LayoutIncludeAttribute : Attribute
    {
        public LayoutIncludeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string Alias { get; set; }
    }
}
