using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    public partial class SplashScreenRectWindow : ToolbarWindow
    {
        public SplashScreenRectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each target update of the bound content, so whatever arrives is replaced
        /// straight away.
        /// </summary>
        private void ContentControl_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            var contentControl = (ContentControl)sender;

            // unbinds current content making the ContentControl available for garbage collection
            // It shows the content through the view its type is given, as the window's content control would.
            var clearContentControl = new ContentControl() { Focusable = false, IsTabStop = false, ContentTemplateSelector = contentControl.ContentTemplateSelector };
            // A Binding with no path binds Content to the placeholder's DataContext.
            clearContentControl.SetBinding(ContentProperty, new Binding());
            contentControl.Content = clearContentControl;
            contentControl.InvalidateVisual();  //apparently needed to prevent some artifacts
        }
    }
}
