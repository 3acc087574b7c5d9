/*
 * Builds lookup tables once, at construction, for every action, message and enumeration in a
 * metadata set, keyed by references made from the namespace and entity names, along with the
 * allowed applications of each private namespace. It then answers lookups filtered by what a given
 * application may see. A message is visible only when its own namespace and the namespaces of
 * every message and enumeration reachable through its fields are visible. An action also needs
 * both of its messages to be visible. Positive answers are memoised per reference and user in a
 * lock-guarded cache, and services are derived from the service map by resolving actions as an
 * internal super user.
 */
namespace BrariVan.Synapse.Model.Aggregation {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.Extensions;
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class MetadataDictionary : IMetadataDictionary {
        /// <summary>
        /// Application identity used for internal lookups; the constructor adds it to every private
        /// namespace's allowed set, so GetNamespaceVisibility never rejects it.
        /// </summary>
        private readonly IApplicationReference _superUser;

        /// <summary>
        /// Records only successful visibility checks, as the applications that passed for each
        /// strong reference; failures are never stored and are recomputed on every call. It is the
        /// only table written after construction, which is why it alone is guarded by _cacheLock.
        /// </summary>
        private readonly Dictionary<IStrongReference, HashSet<IApplicationReference>> _visibilityCache; // Need to lock

        private readonly Dictionary<IApplicationReference, IService> _serviceMapTable;

        private readonly Dictionary<IActionReference, IAction> _actionsTable;

        private readonly Dictionary<IMessageReference, IMessage> _messagesTable;

        private readonly Dictionary<IEnumerationReference, IEnumeration> _enumerationsTable;

        /// <summary>
        /// Maps a namespace name to the applications allowed to see it; a namespace missing from
        /// this table counts as public.
        /// </summary>
        private readonly Dictionary<string, ISet<IApplicationReference>> _privateNamespaceTable;

        private readonly ReaderWriterLockSlim _cacheLock;

        public MetadataDictionary(IMetadataSet metadataSet) {
            // A fresh 32-hex-digit GUID per instance, so the super user's name differs between
            // dictionaries and is not expected to match any application from the service map.
            string uniqueSuperUserName = Guid.NewGuid().ToString("N");

            _superUser = new ApplicationReference(
                "BrariVan.Synapse",
                new NameReference(uniqueSuperUserName, 1));

            // Every table and the lock must exist before the service map is processed below,
            // because CreateService calls GetAction, which reads all of them.
            _cacheLock = new ReaderWriterLockSlim();
            _actionsTable = new Dictionary<IActionReference, IAction>();
            _messagesTable = new Dictionary<IMessageReference, IMessage>();
            _enumerationsTable = new Dictionary<IEnumerationReference, IEnumeration>();
            _privateNamespaceTable = new Dictionary<string, ISet<IApplicationReference>>();

            _visibilityCache = new Dictionary<IStrongReference, HashSet<IApplicationReference>>();

            // Keys are built from the namespace name plus the entity name; if two entities yield
            // equal references, Dictionary.Add throws ArgumentException and construction fails.
            foreach (INamespace namespaceEntity in metadataSet.MetadataRepository.Namespaces) {
                // Namespaces
                if (namespaceEntity.IsPrivate()) {
                    // The super user joins every private namespace so that CreateService can
                    // resolve any action regardless of visibility.
                    var availableApplications = new HashSet<IApplicationReference>(
                        namespaceEntity.GetAllowedApplications())
                    {
                        SuperUser
                    };
                    _privateNamespaceTable.Add(namespaceEntity.Name, availableApplications);
                }

                // Actions
                foreach (IAction action in namespaceEntity.Actions) {
                    _actionsTable.Add(
                        new ActionReference(namespaceEntity.Name, action.Name),
                        action);
                }

                // Messages
                foreach (IMessage message in namespaceEntity.Messages) {
                    _messagesTable.Add(
                        new MessageReference(namespaceEntity.Name, message.Name),
                        message);
                }

                // Enums
                foreach (IEnumeration enumeration in namespaceEntity.Enumerations) {
                    _enumerationsTable.Add(
                        new EnumerationReference(namespaceEntity.Name, enumeration.Name),
                        enumeration);
                }
            }

            // Runs last, once the tables are filled. ToDictionary throws ArgumentException on
            // duplicate application references, and CreateService throws InvalidDataException when
            // an imported or exported action cannot be found.
            _serviceMapTable = metadataSet.ServiceMap.Entries.ToDictionary(
                entry => entry.ApplicationReference,
                CreateService);
        }

        public IApplicationReference SuperUser => _superUser;

        /// <summary>
        /// Returns null rather than throwing for an application absent from the service map; no
        /// visibility filtering applies here.
        /// </summary>
        public IService GetService(IApplicationReference reference) {
            IService service;
            if (!_serviceMapTable.TryGetValue(reference, out service)) {
                return null;
            }

            return service;
        }

        /// <summary>
        /// A cache hit skips the namespace check; otherwise the action's own namespace must be
        /// visible. Even then the action is returned only if it exists and GetMessage grants both
        /// its input and output messages, each through its own transitive check. A missing action
        /// or a hidden message yields null and is not cached, so it is checked again next time.
        /// </summary>
        public IAction GetAction(IActionReference reference, IApplicationReference user) {
            // check visibility, if action is forbidden
            // it shouldn't be visible in services
            if (IsInVisibilityCache(reference, user) ||
                GetNamespaceVisibility(user, reference.Namespace)) {
                IAction action;
                if (_actionsTable.TryGetValue(reference, out action)) {
                    var inputMessage = GetMessage(action.InputMessage, user);
                    var outputMessage = GetMessage(action.OutputMessage, user);
                    if (inputMessage != null && outputMessage != null) {
                        // Cached only after both message checks pass. Because the tables never
                        // change after construction, a cached answer never goes stale.
                        AddToVisibilityCache(reference, user);
                        return action;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// On a cache miss, collects the message and everything reachable from it into visited,
        /// then requires each collected reference's namespace to be visible. Example: message A in
        /// a public namespace has a field of message B in private namespace P, so visited is {A,
        /// B}; a user not allowed in P gets null and nothing is cached.
        /// </summary>
        public IMessage GetMessage(IMessageReference reference, IApplicationReference user) {
            if (IsInVisibilityCache(reference, user) == false) {
                var visited = new HashSet<IStrongReference>();

                CollectNestedReferences(reference, user, visited);

                if (visited.All(x => GetNamespaceVisibility(user, x.Namespace))) {
                    // The entry is added even when the message is absent from the table, in which
                    // case the lookup below still returns null; the cache records visibility, not
                    // existence.
                    AddToVisibilityCache(reference, user);
                } else {
                    return null;
                }
            }

            IMessage message;
            if (_messagesTable.TryGetValue(reference, out message)) {
                return message;
            }

            return null;
        }

        /// <summary>
        /// Enumerations carry no nested references, so only their own namespace is checked before
        /// caching.
        /// </summary>
        public IEnumeration GetEnumeration(IEnumerationReference reference, IApplicationReference user) {
            if (IsInVisibilityCache(reference, user) == false) {
                if (GetNamespaceVisibility(user, reference.Namespace)) {
                    AddToVisibilityCache(reference, user);
                } else {
                    return null;
                }
            }

            IEnumeration enumeration;
            if (_enumerationsTable.TryGetValue(reference, out enumeration)) {
                return enumeration;
            }

            return null;
        }

        /// <summary>
        /// Returns the dictionary's live key collection, covering every application in the service
        /// map.
        /// </summary>
        public IEnumerable<IApplicationReference> GetApplications() {
            return _serviceMapTable.Keys;
        }

        private static void InconsistentMetadata(string message) {
            throw new InvalidDataException(string.Format("Metadata is inconsistent. Reason: {0}", message));
        }

        /// <summary>
        /// Membership relies on IApplicationReference equality, so the user must compare equal to
        /// an entry from GetAllowedApplications or be the super user.
        /// </summary>
        private bool GetNamespaceVisibility(IApplicationReference application, string namespaceName) {
            ISet<IApplicationReference> set;
            if (!_privateNamespaceTable.TryGetValue(namespaceName, out set)) {
                // public namespace
                return true;
            }

            return set.Contains(application);
        }

        /// <summary>
        /// Sorts an action into the streaming list if any of its attributes is an
        /// IStreamingActionAttribute, and into the point list otherwise; the unsplit
        /// ImportedActions are passed through as well.
        /// </summary>
        private IService CreateService(IServiceMapEntry mapEntry) {
            var streamingImported = new List<IServiceActionEntry>();
            var streamingExported = new List<IActionReference>();
            var pointImported = new List<IServiceActionEntry>();
            var pointExported = new List<IActionReference>();

            // One checker is reused for every action and keeps its last result in a field, so it
            // must not be shared between concurrent callers.
            var checker = AttributeHelper.CreateAttributeExistsChecker<IStreamingActionAttribute>();

            ProcessImported(mapEntry, checker, pointImported, streamingImported);
            ProcessExported(mapEntry, checker, streamingExported, pointExported);

            return new Service(
                mapEntry.ApplicationReference,
                mapEntry.ApplicationType,
                mapEntry.ImportedActions,
                pointImported,
                streamingImported,
                pointExported,
                streamingExported);
        }

        /// <summary>
        /// Each exported action is looked up as the super user, so private namespaces never hide
        /// it; a missing action aborts construction with InvalidDataException.
        /// </summary>
        private void ProcessExported(
            IServiceMapEntry mapEntry,
            IAttributeChecker streamingChecker,
            List<IActionReference> exportedStreamingActions,
            List<IActionReference> exportedPointActions) {
            foreach (IActionReference exportedAction in mapEntry.ExportedActions) {
                IAction action = GetAction(exportedAction, SuperUser);
                if (action == null) {
                    InconsistentMetadata($"Exported action '{exportedAction}' is not found");
                    return;
                }

                if (streamingChecker.Check(action.Attributes.ToArray())) {
                    exportedStreamingActions.Add(exportedAction);
                } else {
                    exportedPointActions.Add(exportedAction);
                }
            }
        }

        /// <summary>
        /// Builds at most one point entry and one streaming entry per imported application.
        /// Example: application X imports a (streaming), b and c, giving point entry (X, [b, c])
        /// and streaming entry (X, [a]); an application with no streaming actions gets no streaming
        /// entry at all.
        /// </summary>
        private void ProcessImported(
            IServiceMapEntry mapEntry,
            IAttributeChecker streamingChecker,
            List<IServiceActionEntry> importedPointActions,
            List<IServiceActionEntry> importedStreamingActions) {
            foreach (var importedService in mapEntry.ImportedActions) {
                var pointActions = new List<IActionReference>();
                var streamActions = new List<IActionReference>();

                foreach (IActionReference reference in importedService.Actions) {
                    IAction action = GetAction(reference, SuperUser);
                    if (action == null) {
                        InconsistentMetadata($"Imported action '{reference}' is not found");
                        return;
                    }

                    if (streamingChecker.Check(action.Attributes.ToArray())) {
                        streamActions.Add(reference);
                    } else {
                        pointActions.Add(reference);
                    }
                }

                if (pointActions.Count > 0) {
                    importedPointActions.Add(new ServiceActionEntry(importedService.Application, pointActions));
                }

                if (streamActions.Count > 0) {
                    importedStreamingActions.Add(new ServiceActionEntry(importedService.Application, streamActions));
                }
            }
        }

        /// <summary>
        /// Depth-first walk over message fields in which visited is both the result and the guard.
        /// A reference already present stops the recursion, so self-referencing or cyclic messages
        /// terminate. A reference missing from the table is still recorded, so its namespace is
        /// checked, but it has no fields to walk.
        /// </summary>
        private void CollectNestedReferences(
            IMessageReference reference,
            IApplicationReference user,
            HashSet<IStrongReference> visited) {
            if (visited.Add(reference) == false) {
                // Already processed
                return;
            }

            IMessage message;
            if (_messagesTable.TryGetValue(reference, out message)) {
                var visitor = new MessageTraversing(this, user, visited);
                foreach (IField field in message.Fields) {
                    field.Accept(visitor);
                }
            }
        }

        /// <summary>
        /// Takes only the read lock and releases it before returning, so the caller can take the
        /// write lock next. ReaderWriterLockSlim rejects recursive acquisition by default, so
        /// neither cache method may be called while the lock is held.
        /// </summary>
        private bool IsInVisibilityCache(IStrongReference reference, IApplicationReference user) {
            try {
                _cacheLock.EnterReadLock();

                HashSet<IApplicationReference> usersCache;
                if (_visibilityCache.TryGetValue(reference, out usersCache)) {
                    return usersCache.Contains(user);
                }
            } finally {
                _cacheLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// Creates the per-reference user set on first use; adding a user who is already present
        /// changes nothing.
        /// </summary>
        private void AddToVisibilityCache(IStrongReference reference, IApplicationReference user) {
            try {
                _cacheLock.EnterWriteLock();

                HashSet<IApplicationReference> usersCache;
                if (!_visibilityCache.TryGetValue(reference, out usersCache)) {
                    usersCache = new HashSet<IApplicationReference>();
                    _visibilityCache.Add(reference, usersCache);
                }

                usersCache.Add(user);
            } finally {
                _cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Field visitor that feeds CollectNestedReferences; primitive fields carry no references
        /// and are ignored.
        /// </summary>
        private class MessageTraversing : IFieldVisitor {
            private readonly MetadataDictionary _parent;

            private readonly IApplicationReference _user;

            private readonly HashSet<IStrongReference> _visited;

            public MessageTraversing(MetadataDictionary parent, IApplicationReference user, HashSet<IStrongReference> visited) {
                _user = user;
                _parent = parent;
                _visited = visited;
            }

            public void Visit(IBooleanField field) {
            }

            public void Visit(IDoubleField field) {
            }

            public void Visit(IIntegerField field) {
            }

            public void Visit(ILongField field) {
            }

            public void Visit(IByteField field) {
            }

            public void Visit(IStringField field) {
            }

            public void Visit(IDateTimeField field) {
            }

            public void Visit(IBlobField field) {
            }

            /// <summary>
            /// Enumerations cannot nest further, so the reference is only recorded, not walked.
            /// </summary>
            public void Visit(IEnumField field) {
                _visited.Add(field.Enumeration);
            }

            public void Visit(IMessageField field) {
                _parent.CollectNestedReferences(field.Message, _user, _visited);
            }

            /// <summary>
            /// A collection adds nothing of its own: its entry type is visited, so a list of
            /// messages or enumerations yields the same references as a single field of that type.
            /// </summary>
            public void Visit(ICollectionField field) {
                field.Entry.Accept(this);
            }
        }
    }
}
