/*
 * Reports the outcome of a tag change. Found-ness comes from whether AppTagsInfo is set, so the
 * shared ApplicationIsNotFound instance, which has null info, marks a miss. A found result says
 * whether the set really changed and holds the resulting tags.
 */
using System.Collections.Immutable;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    public class ChangeAppTagsOperationResult
    {
        public static ChangeAppTagsOperationResult ApplicationIsNotFound { get; } =
            new ChangeAppTagsOperationResult(false, null);

        public ChangeAppTagsOperationResult(bool areAppTagsChanged, AppTagsInfo appTagsInfo)
        {
            AreAppTagsChanged = areAppTagsChanged;
            AppTagsInfo = appTagsInfo;
        }

        public ChangeAppTagsOperationResult(
            bool areAppTagsChanged,
            string appKey,
            string appInstanceId,
            IImmutableSet<string> tags)
        {
            AreAppTagsChanged = areAppTagsChanged;
            AppTagsInfo = new AppTagsInfo(appKey, appInstanceId, tags);
        }

        /// <summary>
        /// Derived rather than stored, so a result built with null info always reads as not found.
        /// </summary>
        public bool ApplicationIsFound => AppTagsInfo != null;

        public AppTagsInfo AppTagsInfo { get; }

        public bool AreAppTagsChanged { get; }
    }
}
