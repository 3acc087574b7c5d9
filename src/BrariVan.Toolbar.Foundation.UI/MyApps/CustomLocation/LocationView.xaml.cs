/*
 * Code-behind for the location form that moves keyboard focus to the name text box once the
 * control has loaded, so typing starts there.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    /// <summary>
    /// Interaction logic for LocationView.xaml
    /// </summary>
    public partial class LocationView : UserControl
    {
        public LocationView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LocationNameTextBox.Focus();
        }
    }
}
