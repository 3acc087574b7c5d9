/*
 * Holds an app's display data as deserialized from JSON by Newtonsoft.Json, mapping camel-case
 * keys onto properties behind the IAppAppearanceDto interface.
 */
using System;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal class AppAppearanceDto : IAppAppearanceDto
    {
        #region Public Properties

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw when the name key is missing or null, so
        /// every parsed instance has a Name.
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "longName")]
        public string LongName { get; set; }
        [JsonProperty(PropertyName = "keywords")]
        public string Keywords { get; set; }
        [JsonProperty(PropertyName = "appAttributeIds")]
        public int[] AppAttributeIds { get; set; }
        /// <summary>
        /// Rank is a non-nullable int, so an absent rank key leaves it at 0.
        /// </summary>
        [JsonProperty(PropertyName = "rank")]
        public int Rank { get; set; }

        #endregion
    }
}
