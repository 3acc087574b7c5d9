/*
 * Carries the settings of one message box as a JSON-serializable object, each property mapped to a
 * camelCase JSON name. The dialog service turns it into a WebBrowserDialogDescriptorDto for the UI
 * process, or passes its fields straight to MessageBox.Show.
 */
using System.Windows;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs
{
    /// <summary>
    /// Describes a message box to be shown for a WebView2 browser.
    /// </summary>
    public sealed class WebView2DialogDescriptor
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "caption")]
        public string Caption { get; set; }

        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        /// <summary>
        /// Button, Image and DefaultResult keep the WPF enum types. The dialog service maps them
        /// and throws for any value it has no case for.
        /// </summary>
        [JsonProperty(PropertyName = "button")]
        public MessageBoxButton Button { get; set; }

        [JsonProperty(PropertyName = "yesButtonText")]
        public string YesButtonText { get; set; }

        [JsonProperty(PropertyName = "noButtonText")]
        public string NoButtonText { get; set; }

        [JsonProperty(PropertyName = "cancelButtonText")]
        public string CancelButtonText { get; set; }

        [JsonProperty(PropertyName = "okButtonText")]
        public string OkButtonText { get; set; }

        [JsonProperty(PropertyName = "image")]
        public MessageBoxImage Image { get; set; }

        [JsonProperty(PropertyName = "defaultResult")]
        public MessageBoxResult DefaultResult { get; set; }
    }
}
