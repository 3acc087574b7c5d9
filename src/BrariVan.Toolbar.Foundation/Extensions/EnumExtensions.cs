using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's EnumMember value; the member's name when it has none (or the value names no member).
        /// </summary>
        public static string GetEnumMemberAttributeValueSafe(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            var attribute = field?.GetCustomAttribute<EnumMemberAttribute>();
            return attribute?.Value ?? name;
        }

        /// <summary>
        /// The member's Description; the member's name when it has none (or the value names no member).
        /// </summary>
        public static string GetEnumDescriptionAttributeValueSafe(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }
}
