using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    /// <summary>
    /// The toolbar's main window, built by MainWindowFactory with its view model as DataContext.
    /// </summary>
    public partial class MainWindow : ToolbarWindow, IMainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
