using System;
using System.Windows;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter of numeric values based on <see cref="Factor"/>
    /// </summary>
    public sealed class MultiplicationConverter : IValueConverter
    {
        /// <summary>
        /// Starting at 1 makes the parameterless converter an identity.
        /// </summary>
        private Double _factor = 1;

        #region Construction

        /// <summary>
        /// Initializes new instance of type <see cref="MultiplicationConverter"/> without defined <see cref="Factor"/> value
        /// </summary>
        public MultiplicationConverter() { }

        /// <summary>
        /// Initializes new instance of type <see cref="MultiplicationConverter"/> with defined <see cref="Factor"/> value set with the "<see cref="factor"/>" value
        /// </summary>
        public MultiplicationConverter (Double factor) { Factor = factor; }

        #endregion Construction

        #region Public Properties

        /// <summary>
        /// Gets or sets factor of mutiplication (may not be 0)
        /// </summary>
        /// <exception cref="ArgumentException">May not be 0 set as the value for the "<see cref="Factor"/>" property!</exception>
        public Double Factor
        {
            get { return _factor; }
            set
            {
                // Any value whose magnitude is not above Double.Epsilon is rejected, so
                // ConvertBack never divides by zero.
                Guard.IsTrue (Math.Abs (value) > Double.Epsilon);
                _factor = value;
            }
        }

        #endregion Public Properties

        #region Interface Implementations

        /// <summary>
        /// Strings are IConvertible too, so "1,5" is parsed with the binding culture, e.g. 1.5
        /// under de-DE. The product is then changed to targetType. For an Int32 target, 3 times 0.5
        /// gives 1.5, which rounds to even as 2.
        /// </summary>
        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Resolving value of type IConvertible
            IConvertible convertible = value as IConvertible;

            // Checking resolved value for 'null' (to prevent the NullReferenceException)
            if (convertible == null) { return DependencyProperty.UnsetValue; }

            // Getting a result of the conversion
            return System.Convert.ChangeType (convertible.ToDouble (culture) * this.Factor, targetType, culture);
        }

        /// <summary>
        /// This inverts Convert, e.g. 10 with Factor 4 gives 2.5 before the change to targetType.
        /// Null and non-convertible values give UnsetValue.
        /// </summary>
        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Resolving value of type IConvertible
            IConvertible convertible = value as IConvertible;

            // Checking resolved value for 'null' (to prevent the NullReferenceException)
            if (convertible == null) { return DependencyProperty.UnsetValue; }

            // Getting a result of the conversion
            return System.Convert.ChangeType (convertible.ToDouble (culture) / this.Factor, targetType, culture);
        }

        #endregion Interface Implementations
    }
}
