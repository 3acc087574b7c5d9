/*
 * One-way value converter that turns a number into a Rect at the origin with width 1 and twice
 * that number as its height, so 12 gives Rect(0, 0, 1, 24); converting back throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace BrariVan.Controls.Themes
{
    public class ColumnViewportConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double nominalHeight = System.Convert.ToDouble(value);            

            return new Rect(0, 0, 1, nominalHeight * 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Source shouldn't be updated");
        }        
    }
}
