/*
 * WPF user control whose code-behind only loads its XAML and exposes two dependency properties, a
 * tooltip text and a badge brush, so markup can set or bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    public partial class AlertsIndicator : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML styles and bindings can supply the value;
        /// when nothing is set, it reads back "Loading...".
        /// </summary>
        public static readonly DependencyProperty LoadingTooltipProperty =
            DependencyProperty.Register(nameof(LoadingTooltip), typeof(string), typeof(AlertsIndicator), new PropertyMetadata(defaultValue: "Loading..."));

        /// <summary>
        /// When nothing is set or bound, the badge is painted with the shared red brush.
        /// </summary>
        public static readonly DependencyProperty BadgeBackgroundProperty =
            DependencyProperty.Register(nameof(BadgeBackground), typeof(Brush), typeof(AlertsIndicator), new PropertyMetadata(defaultValue: Brushes.Red));

        public AlertsIndicator()
        {
            InitializeComponent();
        }

        public string LoadingTooltip
        {
            get => (string)GetValue(LoadingTooltipProperty);
            set => SetValue(LoadingTooltipProperty, value);
        }

        public Brush BadgeBackground
        {
            get => (Brush)GetValue(BadgeBackgroundProperty);
            set => SetValue(BadgeBackgroundProperty, value);
        }
    }
}
