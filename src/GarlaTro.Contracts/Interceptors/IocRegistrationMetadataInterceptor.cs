namespace GarlaTro.Contracts.Interceptors {
    using System.Collections.Generic;
    using System.Linq;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A <see cref="IMetadataInterceptor"/> implementation that provides mechanism to append <see cref="ContainerRegistrationMetadata"/> instance
    /// to the metadata collection which helps the container to is stored in.
    /// </summary>
    public sealed class IocRegistrationMetadataInterceptor : IMetadataInterceptor {
       
        /// <summary>
        /// Examines the provided metadata and returns the new metadata collection with <see cref="ContainerRegistrationMetadata"/> instance injected.
        /// It returns the input collection if no new instance of <see cref="ContainerRegistrationMetadata"/> is needed.
        /// </summary>
        /// <param name="metadata">The collection of metadata that are intercepted.</param>
        public IEnumerable<BaseMetadata> Intercept(IEnumerable<BaseMetadata> metadata) {
            // The input is copied so the caller's collection is not modified, and the result can
            // be appended to after enumerating the input once.
            var metadataCollection = new List<BaseMetadata>(metadata);
            var distinctPrerequisiteVisitor = new UniqueProvidedPrerequisiteVisitor();
            metadataCollection.ForEach(m => m.Accept(distinctPrerequisiteVisitor));
            var prerequisites = distinctPrerequisiteVisitor.Prerequisites.ToArray();
            // When no provider publishes anything, the returned list holds only the original
            // items.
            if (prerequisites.Length != 0) {
                // The registration metadata is appended after all the original items.
                metadataCollection.Add(new ContainerRegistrationMetadata(prerequisites));
            }
            return metadataCollection;
        }

        private sealed class UniqueProvidedPrerequisiteVisitor : IMetadataVisitor {
            /// <summary>
            /// Duplicates are removed by BasePrerequisite equality. HashSet enumeration order is
            /// unspecified, so the order handed to ContainerRegistrationMetadata is unspecified
            /// too.
            /// </summary>
            private readonly HashSet<BasePrerequisite> _prerequisites = new HashSet<BasePrerequisite>();

            public IEnumerable<BasePrerequisite> Prerequisites {
                get {
                    return _prerequisites;
                } 
            }

            /// <summary>
            /// Returning false stops the descent into the provider. Its required metadata is never
            /// visited, so only provided prerequisites are collected, already as provider keys.
            /// </summary>
            public bool VisitEnter(PrerequisiteProviderMetadata metadata) {
                Add(metadata.Prerequisites);
                return false;
            }
            
            public void VisitLeave(PrerequisiteProviderMetadata metadata) { }
           
            public bool VisitEnter(PrerequisiteMetadata metadata) {
                return false;
            }

            public void VisitLeave(PrerequisiteMetadata metadata) { }
            
            public bool VisitEnter(BasePrerequisite metadata) {
                return false;
            }

            public void VisitLeave(BasePrerequisite metadata) { }
            public void Visit(BatchStartedMetadata metadata) { }

            public void Visit(BatchCompletedMetadata metadata) { }

            public bool VisitEnter(ExtensionMetadata metadata) {
                return false;
            }

            public void VisitLeave(ExtensionMetadata metadata) { }
            
            private void Add(IEnumerable<BasePrerequisite> prerequisites) {
                foreach (var prerequisite in prerequisites) {
                    _prerequisites.Add(prerequisite);
                }
            }
        }
    }
}
