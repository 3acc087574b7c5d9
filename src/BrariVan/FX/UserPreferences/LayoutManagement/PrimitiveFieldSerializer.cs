/*
 * Stores one simple value as a metadata string on the section, keyed by the field name, and parses
 * it back with Enum.Parse or Convert.ChangeType against the declared type.
 */
using System;
using System.Globalization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    /// <summary>
    /// Primitives, enums and decimals are kept as section metadata in invariant culture (doubles
    /// and singles in round-trip form); a missing value reads as the declared default, else as
    /// the type's default.
    /// </summary>
    internal class PrimitiveFieldSerializer : BaseFieldSerializer
    {
        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType.IsPrimitive || declaredType.IsEnum || declaredType == typeof(Decimal);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);

            // The "R" format round-trips, so 0.1 is stored as "0.1" and parses back to the same
            // double. Other values go through Convert.ToString, which gives an enum's name and
            // "True" for true.
            String text = value is Double || value is Single
                ? ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            target.Metadata(fieldName, text);
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            // Enum.Parse reads the names that Serialize writes, and it also accepts numeric text.
            Func<String, Object> parse = s => declaredType.IsEnum
                ? Enum.Parse(declaredType, s)
                : Convert.ChangeType(s, declaredType, CultureInfo.InvariantCulture);

            if(target.Contains(fieldName))
            {
                return parse(target.Metadata(fieldName));
            }

            Object value = context.GetDefaultValue(parse);
            // With no default, the field gets the type's zero value: 0 for Int32, false for
            // Boolean, and the value 0 for an enum.
            if(value == null)
            {
                return Activator.CreateInstance(declaredType);
            }

            // A default of another type is converted; an int default of 5 for a Double field
            // becomes 5.0. Enum defaults are returned unchanged.
            return declaredType.IsEnum || declaredType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, declaredType, CultureInfo.InvariantCulture);
        }
    }
}
