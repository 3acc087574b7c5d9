/*
 * Wraps one created UI component with the factory that made it, its metadata, its owning
 * repository and a disposable that releases it, and exposes read-only views over them. The
 * component and region keys are read from the component on each access rather than copied. Content
 * and controllers come from asking the component for a controller, while a creation parameter is
 * read back from the metadata by a ParameterMetadataReader visitor. GetLayoutAsync asks the
 * factory for the component's layout and combines it with the keys, the factory key and the
 * correlation id into a UiComponentLayout. Dispose releases only the handed-in disposable.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.Controllers;

namespace GarlaTro.UI.Modularity
{
    // ReSharper disable once InconsistentNaming
    internal sealed class UiComponentItem : IDisposable
    {
        private readonly IUiComponent _component;
        private readonly UiKey _correlationId;
        private readonly IUiComponentFactory _factory;
        private readonly ComponentMetadata _metadata;
        private readonly IUiRepository _owner;
        /// <summary>
        /// Dispose releases this object and nothing else held here.
        /// </summary>
        private readonly IDisposable _componentDisposable;
        private readonly bool _isRestoredFromLayout;
        /// <summary>
        /// Used only as the scheduler for the continuation built in GetLayoutAsync.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        public UiComponentItem(IUiComponent component, UiKey correlationId, IUiComponentFactory factory,
            ComponentMetadata metadata, IUiRepository owner, IDisposable componentDisposable,
            TaskScheduler backgroundTaskScheduler, bool isRestoredFromLayout)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));
            Guard.ArgumentIsNotNull(factory, nameof(factory));
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));
            Guard.ArgumentIsNotNull(owner, nameof(owner));
            Guard.ArgumentIsNotNull(componentDisposable, nameof(componentDisposable));

            _component = component;
            _correlationId = correlationId;
            _factory = factory;
            _metadata = metadata;
            _owner = owner;
            _componentDisposable = componentDisposable;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _isRestoredFromLayout = isRestoredFromLayout;
        }

        public IUiRepository Repository
        {
            get { return _owner; }
        }

        public IUiComponent Component
        {
            get { return _component; }
        }

        public UiKey ComponentKey
        {
            get { return _component.ComponentKey; }
        }

        public UiKey RegionKey
        {
            get { return _component.RegionKey; }
        }

        public bool IsRoot
        {
            // A root item is recognised by an empty component key.
            get { return ComponentKey.IsEmpty; }
        }

        public ComponentMetadata Metadata
        {
            get { return _metadata; }
        }

        public bool IsRestoredFromLayout
        {
            get { return _isRestoredFromLayout; }
        }

        public StateData OriginalContentState
        {
            get
            {
                StateData result;
                // The Boolean result is discarded, so callers get whatever the out argument holds
                // even when the component reports no original state.
                _component.TryGetOriginalContentState(out result);
                return result;
            }
        }

        public UiKey CorrelationId
        {
            get { return _correlationId; }
        }

        public bool TryGetContent<TContent>(out TContent content)
            where TContent : class
        {
            IContentController contentController;
            // Content is reached through an IContentController, so a component with no such
            // controller and one whose controller has no TContent both end at the fallback below.
            if (TryGetController(out contentController) && contentController.TryGetContent(out content))
                return true;

            // Needed because the short-circuit leaves content unassigned, and a failed
            // TryGetContent may have set it, so every failure returns null.
            content = default(TContent);
            return false;
        }

        public bool TryGetParameter<TParameter>(out TParameter parameter)
        {
            // A new reader visits the metadata on every call and nothing is cached. For example,
            // metadata carrying a string parameter satisfies TryGetParameter<object> but not
            // TryGetParameter<int>.
            var reader = new ParameterMetadataReader();
            _metadata.Accept(reader);
            if (typeof(TParameter).IsAssignableFrom(reader.ParameterType))
            {
                parameter = (TParameter)reader.ParameterValue;
                return true;
            }
            parameter = default(TParameter);
            return false;
        }

        public bool TryGetController<TController>(out TController controller)
            where TController : class
        {
            return _component.TryGetController(out controller);
        }

        public TController GetController<TController>()
            where TController : class
        {
            TController controller;
            if (!TryGetController(out controller))
            {
                // The message uses the invariant culture and names the component, its key and the
                // requested controller type.
                throw new InvalidCastException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "User interface component {0} with key {1} does not support controller type {2}.", _component, ComponentKey,
                    typeof(TController)));
            }

            return controller;
        }

        public Task<UiComponentLayout> GetLayoutAsync()
        {
            // The continuation runs on the background scheduler. A cancelled request or a null
            // factory result becomes a null layout, and a fault from the factory surfaces when
            // task.Result is read.
            return _factory.GetComponentLayoutAsync(_component).ContinueSynchronouslyWith(
                task =>
            {
                if (task.IsCanceled || task.Result == null)
                    return null;
                // The keys are read from the component when the factory task completes, not when
                // GetLayoutAsync was called.
                return new UiComponentLayout(Component.ComponentKey, Component.RegionKey, Metadata.FactoryKey,
                    task.Result.ComponentContainerState, task.Result.PayloadState, _correlationId);
            }, _backgroundTaskScheduler);
        }

        #region IDisposable members
        public void Dispose()
        {
            _componentDisposable.Dispose();
        }
        #endregion
    }
}
