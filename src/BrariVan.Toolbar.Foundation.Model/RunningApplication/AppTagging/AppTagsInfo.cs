/*
 * Pairs an app key and instance id with its tag set; returned by tag lookups and carried inside
 * change results.
 */
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    public class AppTagsInfo
    {
        public AppTagsInfo(string appKey, string appInstanceId, IImmutableSet<string> tags)
        {
            AppKey = appKey;
            Tags = tags;
            AppInstanceId = appInstanceId;
        }

        public string AppKey { get; }

        public string AppInstanceId { get; }

        public IImmutableSet<string> Tags { get; }
    }
}
