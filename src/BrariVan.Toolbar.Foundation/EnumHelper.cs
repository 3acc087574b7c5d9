/*
 * Lists an enum type's declared members by reading its literal fields through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    ///     Enum helpers.
    /// </summary>
    public static class EnumHelper
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return GetValues(typeof(T)).OfType<T>();
        }

        public static IEnumerable<object> GetValues(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("enumType must be an Enum type", "enumType");
            }

            // Enum members are literal fields, while the instance field holding the value is not,
            // so only members remain. Two names with the same value both appear.
            return enumType.GetFields()
                .Where(field => field.IsLiteral)
                .Select(field => field.GetValue(enumType));
        }
    }
}
