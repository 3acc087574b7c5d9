/*
 * GetValue hands any IPrerequisite a new PrerequisiteVisitor through Accept, without casting. When
 * the visitor's VisitEnter override is reached for a KeyedPrerequisite, it builds a
 * DefaultUiComponentSerializer closed over that prerequisite's key type. The repository, state
 * handler and background TaskScheduler are passed into the serializer. GetValue then returns the
 * serializer the visitor holds.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.PrerequisiteProviders;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    /// <summary>
    /// Supplies a DefaultUiComponentSerializer keyed by the prerequisite's key type.
    /// </summary>
    [Require(typeof(DefaultContentStateSerializerPrerequisite<>))]
    internal class DefaultContentStateSerializerPrerequisiteProvider : ISyncPrerequisiteProvider<object>
    {
        /// <summary>
        /// These three are kept only to be forwarded through the visitor to each new
        /// DefaultUiComponentSerializer.
        /// </summary>
        private readonly IPrerequisiteRepository _repository;
        private readonly IStateHandler _stateHandler;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public DefaultContentStateSerializerPrerequisiteProvider(IPrerequisiteRepository repository,
            IStateHandler stateHandler,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(stateHandler, "stateHandler");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");

            _repository = repository;
            _stateHandler = stateHandler;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public object GetValue(IPrerequisite prerequisite)
        {
            // A fresh visitor per call keeps one call's serializer from being returned by a later
            // call.
            var visitor = new PrerequisiteVisitor(_repository, _stateHandler, _backgroundTaskScheduler);

            // Unlike a provider built on a dedicated visitor interface, no cast is needed here,
            // because every IPrerequisite accepts a BasePrerequisiteVisitor.
            prerequisite.Accept(visitor);

            // Null when the prerequisite has no keyed part for VisitEnter to see.
            return visitor.Serializer;
        }

        private class PrerequisiteVisitor : BasePrerequisiteVisitor
        {
            private readonly IPrerequisiteRepository _repository;
            private readonly IStateHandler _stateHandler;
            private readonly TaskScheduler _backgroundTaskScheduler;
            /// <summary>
            /// Set only inside VisitEnter and read after Accept returns.
            /// </summary>
            private object _serializer;

            public PrerequisiteVisitor(IPrerequisiteRepository repository, IStateHandler stateHandler,
                TaskScheduler backgroundTaskScheduler)
            {
                _repository = repository;
                _stateHandler = stateHandler;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            public object Serializer
            {
                get { return _serializer; }
            }

            /// <summary>
            /// TKey is taken from the keyed prerequisite to close the serializer type.
            /// </summary>
            public override bool VisitEnter<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            {
                // For example, a KeyedPrerequisite<string, X> closes TKey as string and yields a
                // DefaultUiComponentSerializer<string>. The nested TPrerequisite type plays no
                // part in choosing the serializer.
                _serializer = new DefaultUiComponentSerializer<TKey>(_repository, _stateHandler, _backgroundTaskScheduler);

                // Returning false stops descent into the nested prerequisite, so only the
                // outermost keyed prerequisite decides the serializer.
                return false;
            }
        }
    }
}
