/*
 * Hands out a lazily built view-part repository for each well-known root key and feeds it the
 * components it handles. The constructor creates one proxy per distinct root key. GetValue returns
 * that proxy, and HandleAsync passes each permitted component to every proxy. A proxy creates its
 * IViewPartConstructor through the shared factory the first time its root component is available,
 * either when the root itself is handled or when the root resolves from the repository.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Provides an implementation of ISyncKeyedPrerequisiteProvider<UiKey, IViewPartRepository>.
    /// </summary>
    internal sealed class ViewPartRepositoryProvider : ISyncKeyedPrerequisiteProvider<UiKey, IViewPartRepository>, IUiComponentHandler
    {
        /// <summary>
        /// Stands in for one root key's repository before that repository can exist, so GetValue
        /// can return it at once.
        /// </summary>
        private sealed class ViewPartRepositoryProxy : IViewPartRepository
        {
            private readonly object _sync = new object();
            private readonly UiKey _rootKey;
            private readonly ViewPartRepositoryProvider _owner;
            /// <summary>
            /// Stays null until the root component is available; once assigned it is never
            /// replaced.
            /// </summary>
            private IViewPartConstructor _viewPartConstructor;

            public ViewPartRepositoryProxy(UiKey rootKey, ViewPartRepositoryProvider owner)
            {
                _rootKey = rootKey;
                _owner = owner;
            }

            /// <summary>
            /// Read through the owner, so every proxy uses the same repository and factory.
            /// </summary>
            private IUiRepository Repository { get { return _owner._repository; } }

            private IFactory<IUiComponent, IUiRepository, IViewPartConstructor> ViewPartRepositoryFactory { get { return _owner._viewPartRepositoryFactory; } }

            public Task<IViewPart> GetPartsAsync(IUiComponent viewComponent, ComponentMetadata viewMetadata)
            {
                // With null as both value and comparand the field never changes, so this is an
                // atomic read of the current constructor.
                var viewPartConstructor = Interlocked.CompareExchange(ref _viewPartConstructor, null, null);
                // If nothing has been built yet, the root is looked up in the repository; if the
                // root still does not resolve, the call fails.
                if (viewPartConstructor == null && !TryCreateViewPartConstructor(Repository, out viewPartConstructor))
                {
                    // The error is carried by a faulted task rather than thrown, so it surfaces
                    // when the caller awaits the result.
                    return ThreadingExtensions.FromException<IViewPart>(new InvalidOperationException(string.Format("View part root {0} has not been created yet.", _rootKey)));
                }
                return viewPartConstructor.GetPartsAsync(viewComponent, viewMetadata);
            }

            public void Handle(IUiComponentHandlerContext context)
            {
                var viewPartConstructor = Interlocked.CompareExchange(ref _viewPartConstructor, null, null);
                if (viewPartConstructor != null)
                {
                    viewPartConstructor.HandleComponent(context);
                }
                else
                {
                    // The root only triggers creation; its context is not forwarded because
                    // ViewPartRepository registers the root in its own constructor.
                    if (_rootKey == context.ComponentKey)
                    {
                        CreateViewPartConstructor(context.Component, context.Repository);
                    }
                    else
                    {
                        // Any other component first tries to build the constructor from a root
                        // already in the repository; if the root cannot be resolved yet, the
                        // component is dropped.
                        if (TryCreateViewPartConstructor(context.Repository, out viewPartConstructor))
                        {
                            viewPartConstructor.HandleComponent(context);
                        }
                    }
                }
            }

            private bool TryCreateViewPartConstructor(IUiRepository repository, out IViewPartConstructor viewPartConstructor)
            {
                IUiComponent rootUiComponent;
                if (repository.TryResolveController(_rootKey, out rootUiComponent))
                {
                    viewPartConstructor = CreateViewPartConstructor(rootUiComponent, repository);
                    return true;
                }
                else
                {
                    viewPartConstructor = null;
                    return false;
                }
            }

            private IViewPartConstructor CreateViewPartConstructor(IUiComponent component, IUiRepository repository)
            {
                lock (_sync)
                {
                    // Checked again under the lock so that concurrent callers all share the first
                    // constructor created.
                    if (_viewPartConstructor == null)
                    {
                        _viewPartConstructor = ViewPartRepositoryFactory.Create(component, repository);
                    }
                    return _viewPartConstructor;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewPartRepositoryProvider" /> class.
        /// </summary>
        /// <param name="repository">ComponentRepository instance linked to this parts repository</param>
        /// <param name="viewPartRepositoryFactory">Factory to create view part repositories</param>
        /// <param name="wellKnownRootKeys">Collection of all known root view part component - these repositories are created eagerly</param>
        public ViewPartRepositoryProvider(IUiRepository repository, IFactory<IUiComponent, IUiRepository, IViewPartConstructor> viewPartRepositoryFactory, UiKey[] wellKnownRootKeys)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(viewPartRepositoryFactory, "viewPartRepositoryFactory");

            _repository = repository;
            _viewPartRepositoryFactory = viewPartRepositoryFactory;
            // A key listed more than once gets a single proxy.
            foreach (var key in wellKnownRootKeys)
            {
                if (!_repositoryDictionary.ContainsKey(key))
                {
                    _repositoryDictionary.Add(key, new ViewPartRepositoryProxy(key, this));
                }
            }
            // Snapshot of the proxies used by HandleAsync; the dictionary is filled only here, so
            // the array matches it.
            _handlers = _repositoryDictionary.Values.ToArray();
        }

        #region ISyncKeyedPrerequisiteProvider Members
        /// <summary>
        /// Gets the value corresponding to the key specified within the prerequisite instance.
        /// </summary>
        /// 
        /// <param name="prerequisite">Prerequisite instance containing a key for view part creation</param>
        /// <returns>Matching parts</returns>
        public IViewPartRepository GetValue(IKeyedPrerequisite<UiKey> prerequisite)
        {
            var rootKey = prerequisite.Key;
            ViewPartRepositoryProxy repository;
            // Only roots passed to the constructor are served; any other key throws instead of
            // creating a proxy on demand.
            if (!_repositoryDictionary.TryGetValue(rootKey, out repository))
            {
                throw new InvalidOperationException(string.Format("Repository usage for key {0} was not defined", rootKey));
            }
            return repository;
        }
        #endregion

        #region IUiComponentHandler Members
        /// <summary>
        /// Handles the component.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public Task HandleAsync(IUiComponentHandlerContext context)
        {
            IPermissionComponentPart permissionComponentPart;
            // A component whose permission part denies it is offered to no repository; components
            // without such a part are handled.
            if (context.Component.TryGetController(out permissionComponentPart) && !permissionComponentPart.IsPermitted)
            {
                return ThreadingExtensions.TrueTask;
            }

            // Every proxy sees every component; ViewPartRepository.HandleComponent keeps only
            // those whose region is already one of its components.
            foreach (var handler in _handlers)
            {
                handler.Handle(context);
            }

            // Both paths return an already finished task.
            return ThreadingExtensions.TrueTask;
        }
        #endregion

        private readonly Dictionary<UiKey, ViewPartRepositoryProxy> _repositoryDictionary = new Dictionary<UiKey, ViewPartRepositoryProxy>();
        private readonly IUiRepository _repository;
        private readonly IFactory<IUiComponent, IUiRepository, IViewPartConstructor> _viewPartRepositoryFactory;
        private readonly ViewPartRepositoryProxy[] _handlers;
    }
}
