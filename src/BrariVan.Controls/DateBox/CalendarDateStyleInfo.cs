namespace BrariVan.Controls.DateBox
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Class carries information about how <see cref="Border"/> created for each visible date should be styled.
    /// </summary>
    public class CalendarDateStyleInfo
    {
        #region Public Static Fields

        /// <summary>
        /// Dependency property to set border element style.
        /// </summary>
        public static readonly DependencyProperty AdditionalStyleProperty = DependencyProperty.RegisterAttached(
            "AdditionalStyle",
            typeof(CalendarDateStyleInfo),
            typeof(CalendarDateStyleInfo),
            new FrameworkPropertyMetadata(ProcessValueSet));

        #endregion Public Static Fields

        #region Public Properties

        /// <summary>
        /// Border brush property
        /// </summary>
        public Brush BorderBrush { get; set; }

        /// <summary>
        /// Background brush property.
        /// </summary>
        public Brush BackgroundBrush { get; set; }

        /// <summary>
        /// Foreground brush property.
        /// </summary>
        public Brush Foreground { get; set; }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Set additional style value.
        /// </summary>
        /// <param name="target">
        /// The target.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void SetAdditionalStyle(DependencyObject target, CalendarDateStyleInfo value)
        {
            target.SetValue(AdditionalStyleProperty, value);
        }

        /// <summary>
        /// Get additional style value.
        /// </summary>
        /// <param name="target">
        /// The target.
        /// </param>
        /// <returns>
        /// The get additional style.
        /// </returns>
        public static CalendarDateStyleInfo GetAdditionalStyle(DependencyObject target)
        {
            return (CalendarDateStyleInfo)target.GetValue(AdditionalStyleProperty);
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Additional style property value change callback. Sets new style to border.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void ProcessValueSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new value is null when the style is cleared. Targets that are not a Border are
            // ignored entirely, so the attached property only takes effect on borders.
            var info = e.NewValue as CalendarDateStyleInfo;
            var target = d as Border;
            if (target != null)
            {
                if (info != null)
                {
                    // A fresh Style is built on every change because a Style in use is sealed and
                    // cannot take new setters. It also keeps setters from an earlier info out of
                    // the new one.
                    var style = new Style(typeof(Border));
                    info.FillStyle(style);
                    target.Style = style;
                }
                else
                {
                    // Clearing the local value, rather than setting null, lets an implicit or
                    // inherited Border style apply again.
                    target.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }

        /// <summary>
        /// Fills setters of given style.
        /// </summary>
        /// <param name="style">
        /// The style.
        /// </param>
        private void FillStyle(Style style)
        {
            // Setters are added even for null brushes, so a brush left unset on the info sets that
            // property to null instead of keeping the border's default.
            style.Setters.Add(new Setter(Border.BackgroundProperty, BackgroundBrush));
            style.Setters.Add(new Setter(Border.BorderBrushProperty, BorderBrush));
            // TextBlock.ForegroundProperty inherits down the tree, so setting it on the border
            // colours text inside the day.
            style.Setters.Add(new Setter(TextBlock.ForegroundProperty, Foreground));
        }

        #endregion Methods
    }
}
