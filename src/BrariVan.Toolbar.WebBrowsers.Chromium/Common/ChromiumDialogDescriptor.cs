namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using System.Windows;

    using Newtonsoft.Json;

    /// <summary>
    /// The class represents the dialog descriptor then it is shown to the user.
    /// </summary>
    public sealed class ChromiumDialogDescriptor
    {
        /// <summary>
        /// Title of the dialog window. The JSON names below are the wire format, so renaming them
        /// breaks existing payloads. Json.NET writes the enum properties as numbers unless a
        /// StringEnumConverter is configured, and reads either numbers or member names.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets the dialog caption.
        /// </summary>
        [JsonProperty(PropertyName = "caption")]
        public string Caption { get; set; }

        /// <summary>
        /// The dialog content.
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        /// <summary>
        /// Gets what buttons should be shown to the user.
        /// </summary>
        [JsonProperty(PropertyName = "button")]
        public MessageBoxButton Button { get; set; }

        /// <summary>
        /// Gets optional text for yes button.
        /// </summary>
        [JsonProperty(PropertyName = "yesButtonText")]
        public string YesButtonText { get; set; }

        /// <summary>
        /// Gets optional text for no button.
        /// </summary>
        [JsonProperty(PropertyName = "noButtonText")]
        public string NoButtonText { get; set; }

        /// <summary>
        /// Gets optional text for cancel button.
        /// </summary>
        [JsonProperty(PropertyName = "cancelButtonText")]
        public string CancelButtonText { get; set; }

        /// <summary>
        /// Gets optional text for ok button.
        /// </summary>
        [JsonProperty(PropertyName = "okButtonText")]
        public string OkButtonText { get; set; }

        /// <summary>
        /// Gets optional image.
        /// </summary>
        [JsonProperty(PropertyName = "image")]
        public MessageBoxImage Image { get; set; }

        /// <summary>
        /// Gets the default result.
        /// </summary>
        [JsonProperty(PropertyName = "defaultResult")]
        public DialogResult DefaultResult { get; set; }
    }
}
