/*
 * Records that an app instance joined a context, and retrieves contexts by id.
 */
using BrariVan.Toolbar.Foundation.Workspaces;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

internal interface IPlexusContextStorage
{
    void HandleAppJoinedContext(UniqueId appInstanceId, PlexusContextDto context);
    PlexusContextDto GetContext(string contextId);
}
