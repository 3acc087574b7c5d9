/*
 * Two-way map between UI area keys and interop app instance ids, with binding, clearing,
 * get-or-create, and lookup in either direction.
 */
using System.Collections.Concurrent;
using BrariVan.Shell.Contracts.Modularity;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

internal interface IAppInstanceIdsMap
{
    void ClearAppInstanceBinding(UiKey areaDtoAreaId, UniqueId plexusAppInstanceId);
    /// <summary>
    /// Takes both ids as strings, unlike the other members, which use UiKey and UniqueId.
    /// </summary>
    void BindInstanceIds(string toolbarAppInstanceId, string plexusAppInstanceId);
    UniqueId GetOrCreateInteropAppInstanceId(UiKey areaKey);

    bool TryGetValue(UiKey areaDtoAreaId, out UniqueId plexusAppInstanceId);
    bool TryGetValue(UniqueId plexusAppInstanceId, out UiKey areaDtoAreaId);
}
