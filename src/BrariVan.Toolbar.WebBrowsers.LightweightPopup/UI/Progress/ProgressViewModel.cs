/*
 * Holds a settable progress message; setting it later raises no change notification.
 */
namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.Progress
{
    public class ProgressViewModel
    {
        public string ProgressText { get; set; }

        public ProgressViewModel(string progressText)
        {
            ProgressText = progressText;
        }
    }
}
