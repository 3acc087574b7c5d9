/*
 * Window size, maximized flag and inner layout kept as an app's default, serialized with
 * Newtonsoft.Json. With DefaultValueHandling.Ignore, properties left null are omitted from the
 * written JSON.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal sealed class AppWindowStatePreferences
    {
        [JsonProperty("Width", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Width { get; set; }

        [JsonProperty("Height", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Height { get; set; }

        [JsonProperty("IsMaximized", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? IsMaximized { get; set; }

        [JsonProperty("SerializedInnerLayout", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SerializedInnerLayout { get; set; }

        public override string ToString()
        {
            // Only the layout's length is logged, not its content; a null layout prints an empty
            // size.
            return $"{nameof(Width)}: {Width}, {nameof(Height)}: {Height}, {nameof(IsMaximized)}: {IsMaximized}, {nameof(SerializedInnerLayout)}: size={SerializedInnerLayout?.Length}";
        }
    }
}
