/*
 * GetValue casts the prerequisite to the embedded-state prerequisite interface and passes a new
 * ContentTypeVisitor to its Accept method. The prerequisite then calls the visitor's generic
 * Visit, which fixes TContent and TState and builds an EmbededStateContentSerializer from the
 * prerequisite's Key and the provider's three dependencies. GetValue returns whatever serializer
 * the visitor holds after Accept returns. An explicit cast is used, so a prerequisite that does
 * not implement the interface raises InvalidCastException before any visitor work happens.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using Guard = BrariVan.Common.Guard;

namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    /// <summary>
    /// Builds a serializer for content that exposes its own state, closing the generic types from
    /// the prerequisite.
    /// </summary>
    [Require(typeof(IContentEmbeddedStateSerializerPrerequisite))]
    public class ContentEmbeddedStateSerializerPrerequisiteProvider : ISyncPrerequisiteProvider<object>
    {
        /// <summary>
        /// The provider never uses these three dependencies itself; it hands them through the
        /// visitor into every serializer that GetValue builds.
        /// </summary>
        private readonly IPrerequisiteRepository _prerequisiteRepository;
        private readonly IStateHandler _stateHandler;
        private readonly TaskFactory _backgroundTaskFactory;

        [RegistrationConstructor]
        public ContentEmbeddedStateSerializerPrerequisiteProvider(
            IPrerequisiteRepository prerequisiteRepository,
            IStateHandler stateHandler,
            TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(prerequisiteRepository, "prerequisiteRepository");
            Guard.ArgumentIsNotNull(stateHandler, "stateHandler");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
            _prerequisiteRepository = prerequisiteRepository;
            _stateHandler = stateHandler;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public object GetValue(IPrerequisite prerequisite)
        {
            // A new visitor on each call means a serializer from one prerequisite can never be
            // returned for another.
            var visitor = new ContentTypeVisitor(_prerequisiteRepository, _stateHandler, _backgroundTaskFactory);

            ((IContentEmbeddedStateSerializerPrerequisite)prerequisite).Accept(visitor);

            // Stays null if the prerequisite never calls back into Visit.
            return visitor.Serializer;
        }

        /// <summary>
        /// Holds the dependencies only so it can forward them; Serializer is its only result.
        /// </summary>
        private class ContentTypeVisitor : IContentEmbeddedStateSerializerPrerequisiteVisitor
        {
            private readonly IPrerequisiteRepository _prerequisiteRepository;
            private readonly IStateHandler _stateHandler;
            private readonly TaskFactory _backgroundTaskFactory;
            /// <summary>
            /// Written by Visit and read after Accept returns; if Visit were called more than once,
            /// the last call would win.
            /// </summary>
            private object _serializer;

            public ContentTypeVisitor(IPrerequisiteRepository prerequisiteRepository, IStateHandler stateHandler,
                TaskFactory backgroundTaskFactory)
            {
                _prerequisiteRepository = prerequisiteRepository;
                _stateHandler = stateHandler;
                _backgroundTaskFactory = backgroundTaskFactory;
            }

            public object Serializer
            {
                get { return _serializer; }
            }

            /// <summary>
            /// TContent and TState come from the prerequisite's generic arguments, which is how the
            /// serializer's types are fixed without reflection.
            /// </summary>
            public void Visit<TContent, TState>(ContentEmbeddedStateSerializerPrerequisite<TContent, TState> prerequisite) where TContent : IStateOriginator<TState>
            {
                // The key is the only value taken from the prerequisite instance; the serializer's
                // type comes from its generic arguments, and the other constructor arguments come
                // from the provider.
                var stateKey = prerequisite.Key;
                _serializer = new EmbededStateContentSerializer<TContent, TState>(stateKey, _prerequisiteRepository,
                        _stateHandler, _backgroundTaskFactory);
            }
        }
    }
}
