/*
 * Records the contexts that apps join, keyed by context id, in a thread-safe dictionary, and
 * answers lookups with the stored kind.
 */
using System.Collections.Concurrent;
using BrariVan.Toolbar.Foundation.Workspaces;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    class PlexusContextStorage : IPlexusContextStorage
    {
        private readonly ConcurrentDictionary<string, ContextPayload> _storage = new ConcurrentDictionary<string, ContextPayload>();


        public void HandleAppJoinedContext(UniqueId appInstanceId, PlexusContextDto context)
        {
            var payload = new ContextPayload(context.Own ? appInstanceId : (UniqueId?) null, context.Kind);
            
            // The first join inserts an entry. Later joins keep the existing entry unless it has
            // no owner and the new one does, so the first owning app and its kind win.
            _storage.AddOrUpdate(context.Id, payload, (k, v) =>
            {
                if (!v.OwnerAppInstanceId.HasValue && payload.OwnerAppInstanceId.HasValue)
                    return payload;
                
                return v;
            });
        }

        public PlexusContextDto GetContext(string contextId)
        {
            if (!_storage.TryGetValue(contextId, out var payload))
            {
                // Unknown ids still yield a context, with an empty kind; own is false in both
                // cases.
                return new PlexusContextDto(contextId, own: false, kind: "");
            }
            return new PlexusContextDto(contextId, own: false, kind: payload.Kind);
        }

        private struct ContextPayload
        {
            public ContextPayload(UniqueId? ownerAppInstanceId, string kind) : this()
            {
                OwnerAppInstanceId = ownerAppInstanceId;
                Kind = kind;
            }

            public UniqueId? OwnerAppInstanceId { get; }
            public string Kind { get; }
        }
    }
}
