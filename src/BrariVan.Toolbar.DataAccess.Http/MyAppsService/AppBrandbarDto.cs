/*
 * Carries an app's brand bar settings read from JSON and derives two views from raw internal
 * fields: the session timeout as a TimeSpan and the related apps as an array of keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal class AppBrandbarDto : IAppBrandbarDto
    {
        #region Public Properties

        /// <summary>
        /// NullValueHandling.Ignore means a JSON null leaves the bool at false instead of failing
        /// to assign null to a bool; the same holds for the other flags below.
        /// </summary>
        [JsonProperty(PropertyName = "trackTimeout", NullValueHandling = NullValueHandling.Ignore)]
        public bool TrackTimeout { get; set; }

        /// <summary>
        /// The JSON value is a count of minutes; null or absent keeps it null.
        /// </summary>
        [JsonProperty(PropertyName = "sessionTimeout")]
        internal int? AppSessionTimeoutImpl { get; set; }

        public TimeSpan? AppSessionTimeout
        {
            get
            {
                if (AppSessionTimeoutImpl.HasValue)
                {
                    // For example, a sessionTimeout of 30 becomes 00:30:00.
                    return TimeSpan.FromMinutes(AppSessionTimeoutImpl.Value);
                }
                return null;
            }
        }

        [JsonProperty(PropertyName = "showLastLoginTime", NullValueHandling = NullValueHandling.Ignore)]
        public bool ShowLastLoginTime { get; set; }

        [JsonProperty(PropertyName = "misInjectionEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool MisInjectionEnabled { get; set; }

        [JsonProperty(PropertyName = "enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "relatedApps")]
        internal IList<BrandBarRelatedItemDto> RelatedApplicationsImpl { get; set; }

        public string[] RelatedAppsKeys
        {
            get
            {
                var dto = RelatedApplicationsImpl;
                // A missing relatedApps list gives an empty array rather than null, and each read
                // builds a new array.
                return (dto ?? Enumerable.Empty<BrandBarRelatedItemDto>()).Select(x => x.ApplicationKey).ToArray();
            }
        }

        #endregion
    }
}
