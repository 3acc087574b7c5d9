using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BrariVan.Controls.Converters
{
    /**
     * This class represents a binding converter intended to cut off the <see cref="Thickness"/>
     */
    public class ThicknessCutConverter : IValueConverter
    {
        /// <summary>
        /// A ratio of 1 keeps the sides that are not omitted at their original size.
        /// </summary>
        public ThicknessCutConverter() { this.Ratio = 1; }

        #region --[ Public Properties ]-----------------------------------------
        /**
         * Cutting mode
         */
        public ThicknessCutMode CutMode { get; set; }
        /**
         * Thickness ratio
         */
        public Double Ratio { get; set; }
        #endregion

        #region --[ Public Methods ]--------------------------------------------
        /**
         * Interprets a <see cref="Thickness"/> value to another <see cref="Thickness"/> value.
         *
         * \param value Input <see cref="Thickness"/> value
         * \param targetType Must be a <see cref="Thickness"/> object.
         * \param parameter This value is not used and the default is null.
         * \param culture Currently ignored.
         *
         * \return The converted <see cref="Thickness"/>
         */
        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Null and non-Thickness values throw InvalidOperationException instead of returning
            // UnsetValue.
            Thickness? thickness = value as Thickness?;
            // Checking whether the "thickness" is not instance of type <see cref="Thickness"/>
            if (!thickness.HasValue) { throw new InvalidOperationException (String.Format ("Expected value of {0} type, but recieved value of {1} type", typeof (Thickness), value?.GetType())); }

            // Omitted sides become zero and the rest are scaled by Ratio. For example, 4,2,4,2
            // with Ratio 0.5 and OmitTop gives 2,0,2,1.
            Double left = (this.CutMode.HasFlag (ThicknessCutMode.OmitLeft)) ? (0) : (thickness.Value.Left * this.Ratio);
            Double top = (this.CutMode.HasFlag (ThicknessCutMode.OmitTop)) ? (0) : (thickness.Value.Top * this.Ratio);
            Double right = (this.CutMode.HasFlag (ThicknessCutMode.OmitRight)) ? (0) : (thickness.Value.Right * this.Ratio);
            Double bottom = (this.CutMode.HasFlag (ThicknessCutMode.OmitBottom)) ? (0) : (thickness.Value.Bottom * this.Ratio);
            // Returning the result of the conversion
            return new Thickness (left, top, right, bottom);
        }

        /// <summary>
        /// Thickness cannot be restored after cutting, so ConvertBack is unsupported.
        /// </summary>
        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
