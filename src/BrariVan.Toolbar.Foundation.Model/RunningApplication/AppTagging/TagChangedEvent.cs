/*
 * Describes one tag addition or removal on an app instance, built only through the two factory
 * methods because the constructor is private. Tags holds the full set after the change. Exactly
 * one of AddedTag and RemovedTag is set and the other is null, so subscribers tell the kind of
 * change by which one is non-null.
 */
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    public class TagChangedEvent
    {
        private TagChangedEvent(
            string toolbarAppInstanceId,
            string appKey,
            IImmutableSet<string> tags,
            string addedTag,
            string removedTag)
        {
            ToolbarAppInstanceId = toolbarAppInstanceId;
            AppKey = appKey;
            Tags = tags;
            AddedTag = addedTag;
            RemovedTag = removedTag;
        }

        public string AppKey { get; }

        public string ToolbarAppInstanceId { get; }

        public IImmutableSet<string> Tags { get; }

        public string AddedTag { get; }

        public string RemovedTag { get; }

        public static TagChangedEvent CreateAddedTagEvent(
            string toolbarAppInstanceId,
            string appKey,
            IImmutableSet<string> tags,
            string addedTag)
        {
            // RemovedTag is null for an addition.
            return new TagChangedEvent(toolbarAppInstanceId, appKey, tags, addedTag, null);
        }

        public static TagChangedEvent CreateRemovedTagEvent(
            string toolbarAppInstanceId,
            string appKey,
            IImmutableSet<string> tags,
            string removedTag)
        {
            // AddedTag is null for a removal.
            return new TagChangedEvent(toolbarAppInstanceId, appKey, tags, null, removedTag);
        }
    }
}
