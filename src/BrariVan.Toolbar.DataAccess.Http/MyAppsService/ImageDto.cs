/*
 * Maps an application image with its path, optional width and height, and base64 content.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System;
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal class ImageDto : IImageDto
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "width")]
        public int? Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int? Height { get; set; }

        [JsonProperty(PropertyName = "content")]
        public string DataImpl { get; set; }

        /// <summary>
        /// Decodes DataImpl again on each read; null content gives null, and content that is not
        /// valid base64 throws FormatException when Data is read.
        /// </summary>
        public byte[] Data => DataImpl == null ? null : Convert.FromBase64String(DataImpl);
    }
}
