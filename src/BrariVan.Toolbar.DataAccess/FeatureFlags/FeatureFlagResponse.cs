/*
 * Result of a feature-flag request, with Json.NET attributes for its JSON form. The public
 * constructor marks a received flag set, while the shared Failed and NotModified instances carry
 * no flags.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public class FeatureFlagResponse
    {
        [JsonIgnore]
        public static FeatureFlagResponse Failed { get; } = new FeatureFlagResponse(SyncResponseResult.Failed);

        public static FeatureFlagResponse NotModified { get; } = new FeatureFlagResponse(SyncResponseResult.NotModified);

        public FeatureFlagResponse(
            Dictionary<string, bool> featureFlags,
            DateTimeOffset? modifiedSince,
            string eTag)
        {
            FeatureFlags = featureFlags;
            ModifiedSince = modifiedSince;
            ETag = eTag;

            Result = SyncResponseResult.FlagReceived;
        }

        private FeatureFlagResponse(SyncResponseResult responseResult)
        {
            Result = responseResult;
        }

        [JsonProperty(PropertyName = "Flags")]
        public Dictionary<string, bool> FeatureFlags { get; set; }

        [JsonProperty]
        public DateTimeOffset? ModifiedSince { get; set; }

        [JsonProperty]
        public string ETag { get; set; }

        /// <summary>
        /// Excluded from JSON, so only the flag map (under the name "Flags"), ModifiedSince and
        /// ETag are written.
        /// </summary>
        [JsonIgnore]
        public SyncResponseResult Result { get; set; }
    }
}
