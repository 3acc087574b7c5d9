/*
 * Mutable holder for the last applied flag map and for the ETag and modified-since values sent
 * with the next request. All three start as null.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    internal class FeatureFlagsCache
    {
        public string LastETag { get; set; }

        public DateTimeOffset? LastModifiedSince { get; set; }

        public Dictionary<string, bool> Flags { get; set; }
    }
}
