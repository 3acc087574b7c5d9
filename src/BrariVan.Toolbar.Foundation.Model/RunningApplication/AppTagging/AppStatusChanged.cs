/*
 * Immutable message reporting one toolbar app instance's status: its instance id, app key, tag set
 * and whether it is launched.
 */
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    public class AppStatusChanged
    {
        public AppStatusChanged(
            string toolbarAppInstanceId,
            string appKey,
            IImmutableSet<string> tags,
            bool isLaunched)
        {
            ToolbarAppInstanceId = toolbarAppInstanceId;
            AppKey = appKey;
            // The tag set is stored exactly as passed, with no copy and no null check.
            Tags = tags;
            IsLaunched = isLaunched;
        }

        public string ToolbarAppInstanceId { get; }

        public string AppKey { get; }

        public IImmutableSet<string> Tags { get; }

        public bool IsLaunched { get; }
    }
}
