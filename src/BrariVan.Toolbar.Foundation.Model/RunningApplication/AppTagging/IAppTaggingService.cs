/*
 * Tags running app instances. It adds or removes a tag by instance id, lists tags for an instance
 * or apps with a tag, reports tag and status changes, and preloads tags for restoring apps.
 */
using BrariVan.Toolbar.DataAccess;
using System;
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

public interface IAppTaggingService
{
    ChangeAppTagsOperationResult TryAddTag(string tag, string toolbarAppInstanceId);
    ChangeAppTagsOperationResult TryRemoveTag(string tag, string toolbarAppInstanceId);

    AppTagsInfo GetAppTags(string toolbarAppInstanceId);
    /// <summary>
    /// Each tuple pairs a string with an immutable set of strings.
    /// </summary>
    IImmutableList<Tuple<string, IImmutableSet<string>>> GetAppsWithTag(string tag);
    IImmutableList<Tuple<string, IImmutableSet<string>>> GetAllAppsWithTags();
    IObservable<TagChangedEvent> TagChangedEvents { get; }
    IObservable<AppStatusChanged> AppStatusChanged { get; }

    void PrepareTagsForRestoringApp(string toolbarAppInstanceId, string appKey, IImmutableSet<string> tags);
}
