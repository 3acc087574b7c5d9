using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// DataBinding converter for getting <see cref="SolidColorBrush"/> from <see cref="TabStatusColor"/>
    /// </summary>
    [ValueConversion(typeof(TabStatusColor), typeof(System.Windows.Media.Brush))]
    public class TabStatusColorToBrushConverter : IValueConverter
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Default"/>
        /// </summary>
        public SolidColorBrush StatusDefaultBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Aquamarine"/>
        /// </summary>
        public SolidColorBrush StatusAquamarineBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Blue"/>
        /// </summary>
        public SolidColorBrush StatusBlueBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Brown"/>
        /// </summary>
        public SolidColorBrush StatusBrownBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Green"/>
        /// </summary>
        public SolidColorBrush StatusGreenBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Purple"/>
        /// </summary>
        public SolidColorBrush StatusPurpleBrush { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SolidColorBrush"/> returned by the <see cref="Convert"/> method when <see cref="TabInfo.ActivityIndicatorColor"/> is <see cref="TabStatusColor.Red"/>
        /// </summary>
        public SolidColorBrush StatusRedBrush { get; set; }

        #endregion Public Properties

        #region Interface Implementations

        /// <summary>
        /// Non-TabStatusColor values, including null, keep the default brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush brush = this.StatusDefaultBrush;

            if(value is TabStatusColor tabStatusColor)
            {
                switch (tabStatusColor)
                {
                    case TabStatusColor.Default:
                        {
                            brush = this.StatusDefaultBrush;
                            break;
                        }
                    case TabStatusColor.Aquamarine:
                        {
                            brush = this.StatusAquamarineBrush;
                            break;
                        }
                    case TabStatusColor.Blue:
                        {
                            brush = this.StatusBlueBrush;
                            break;
                        }
                    case TabStatusColor.Brown:
                        {
                            brush = this.StatusBrownBrush;
                            break;
                        }
                    case TabStatusColor.Green:
                        {
                            brush = this.StatusGreenBrush;
                            break;
                        }
                    case TabStatusColor.Purple:
                        {
                            brush = this.StatusPurpleBrush;
                            break;
                        }
                    case TabStatusColor.Red:
                        {
                            brush = this.StatusRedBrush;
                            break;
                        }
                    // This catches enum values outside the named members, such as a cast integer.
                    default:
                        {
                            brush = this.StatusDefaultBrush;
                            break;
                        }
                }
            }

            // Any mapped brush property left unset is null. In that case Brushes.Red is returned
            // instead, so a converter without configured brushes renders every status red.
            return brush ?? System.Windows.Media.Brushes.Red;
        }

        /// <summary>
        /// This is one-way only. A brush is never mapped back to a status.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        #endregion Interface Implementations
    }
}
