using System;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter from any admissible <see paramref="value"/> of <see cref="Type"/> to <see cref="Nullable"/> which holds the admissible value
    /// </summary>
    internal class ObjectToNullableConverter : IValueConverter
    {
        #region Interface Implementations

        /// <exception cref="NotSupportedException">The <see paramref="targetType"/> is not <see cref="Nullable{T}"/></exception>
        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // targetType is required, since every branch below inspects it.
            Guard.ArgumentIsNotNull (targetType, "targetType");

            // Checking whether the "value" is either 'null' or is the type declared as "targetType"
            if ((value != null) && (targetType.IsInstanceOfType (value))) { return value; }

            // Checking value to be of type < System.Nullable<T> >
            if (targetType.IsValueType)
            {
                // Checking whether the type declared as "targetType" is assignable from < System.Nullable<T> > or is not
                if (targetType.GetGenericTypeDefinition() != typeof (Nullable<>))
                { throw new NotSupportedException (String.Format ("'{0}' type is not supported", targetType)); }

                // Checking whether the "value" is 'null'
                if (value == null)
                {
                    // Creating the instance of type declared as "targetType"
                    return Activator.CreateInstance (targetType);
                }
                else
                {
                    // This is the single argument T of Nullable<T>.
                    Type sourceType = targetType.GetGenericArguments()[0];

                    // Checking whether the type declared as "sourceType" is instance of the "value", or is not
                    if (sourceType.IsInstanceOfType (value))
                    {
                        // Boxing a Nullable<T> that has a value yields the boxed T itself. For the
                        // null branch above, the boxed empty Nullable<T> is null.
                        return Activator.CreateInstance (targetType, value);
                    }
                }
            }

            // Reference-type targets that do not accept the value end here. So do non-null values
            // that are not of T.
            throw new NotSupportedException (String.Format ("'{0}' type is not supported", targetType));
        }

        /// <summary>
        /// The value is passed back unchanged, because a boxed nullable is already either its
        /// underlying value or null.
        /// </summary>
        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture) { return value; }

        #endregion Interface Implementations
    }
}
