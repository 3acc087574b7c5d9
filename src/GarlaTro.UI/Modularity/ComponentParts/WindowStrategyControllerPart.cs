/*
 * Holds one UI component's window strategy settings: modality, owner option, placement, family
 * key, whether its position is already set, and whether to apply the position strategy. Values may
 * be set explicitly. Any left unset are filled on first read, from the component's
 * ComponentMetadata or, for IsPositionAlreadySet, from its original content state part. Every
 * getter except ShouldApplyActivationStrategy seals the instance through a latch and every setter
 * checks that latch, so all writes must happen before the first read. All reads and writes of the
 * settable properties go through one lock.
 */
using BrariVan.Common;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using System;

namespace GarlaTro.UI.Modularity.ComponentParts
{
    public sealed class WindowStrategyControllerPart : IWindowStrategyControllerPart
    {
        private readonly IUiComponent _uiComponent;
        private readonly bool _shouldApplyActivationStrategy;
        /// <summary>
        /// Guards the lazy fields and the latch together, so sealing, filling a missing value and
        /// returning it happen as one step per call.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// The first getter call enters it, and CheckIsNotSealed throws once it reports closed.
        /// </summary>
        private readonly Latch _sealLatch = new Latch();

        private bool? _isPositionAlreadySet;
        private bool? _isModal;
        private WindowOwnerOption? _ownerSpecification;
        /// <summary>
        /// The placement is itself nullable, so the Container wrapper records whether a value was
        /// stored. This lets an explicit null placement count as set, so metadata does not
        /// overwrite it.
        /// </summary>
        private Container<WindowPlacement?> _windowPlacement;
        private UiKey? _familyKey;
        /// <summary>
        /// Unlike the other settings, this one has a fixed default of true and is never taken from
        /// metadata.
        /// </summary>
        private bool _shouldApplyPositionStrategy = true;

        public WindowStrategyControllerPart(IUiComponent uiComponent, bool shouldApplyActivationStrategy = true)
        {
            _uiComponent = uiComponent;
            _shouldApplyActivationStrategy = shouldApplyActivationStrategy;
        }
        /// <summary>
        /// Gets a value indicating whether position is already set.
        /// </summary>
        /// <value>
        /// <c>true</c> if position is already set; otherwise, <c>false</c>.
        /// </value>
        public bool IsPositionAlreadySet
        {
            get
            {
                lock (_sync)
                {
                    Seal();
                    if (_isPositionAlreadySet == null)
                    {
                        IOriginalContentStatePart originalContentStatePart;
                        // True only when the component has an IOriginalContentStatePart whose
                        // OriginalContentState is non-null. The result is cached and not checked
                        // again.
                        _isPositionAlreadySet = _uiComponent.TryGetController(out originalContentStatePart) &&
                                                originalContentStatePart.OriginalContentState != null;
                    }
                    return _isPositionAlreadySet.Value;
                }
            }
            set
            {
                lock (_sync)
                {
                    // Throws InvalidOperationException once any getter has sealed the instance, so
                    // a late write cannot change a value already handed out.
                    CheckIsNotSealed();
                    _isPositionAlreadySet = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is modal.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is modal; otherwise, <c>false</c>.
        /// </value>
        public bool IsModal
        {
            get
            {
                lock (_sync)
                {
                    // Sealing happens before the missing value is filled, so a read that throws
                    // for missing metadata still blocks later setters.
                    Seal();
                    if (_isModal == null)
                    {
                        UpdateViewComponentSettings();
                    }
                    return _isModal.Value;
                }
            }
            set
            {
                lock (_sync)
                {
                    CheckIsNotSealed();
                    _isModal = value;
                }
            }
        }

        /// <summary>
        /// Gets the owner specification.
        /// </summary>
        /// <value>
        /// The owner specification.
        /// </value>
        public WindowOwnerOption OwnerSpecification
        {
            get
            {
                lock (_sync)
                {
                    Seal();
                    if (_ownerSpecification == null)
                    {
                        UpdateViewComponentSettings();
                    }
                    return _ownerSpecification.Value;
                }
            }
            set
            {
                lock (_sync)
                {
                    CheckIsNotSealed();
                    _ownerSpecification = value;
                }
            }
        }

        /// <summary>
        /// Gets the window placement.
        /// </summary>
        /// <value>
        /// The window placement.
        /// </value>
        public WindowPlacement? WindowPlacement
        {
            get
            {
                lock (_sync)
                {
                    Seal();
                    if (!_windowPlacement.HasValue)
                    {
                        UpdateViewComponentSettings();
                    }
                    // May return null when neither a setter nor the metadata supplied a placement.
                    return _windowPlacement.Value;
                }
            }
            set
            {
                lock (_sync)
                {
                    CheckIsNotSealed();
                    _windowPlacement = new Container<WindowPlacement?>(value);
                }
            }
        }

        /// <summary>
        /// Gets the family key.
        /// </summary>
        /// <value>
        /// The family key.
        /// </value>
        public UiKey FamilyKey
        {
            get
            {
                lock (_sync)
                {
                    Seal();
                    if (_familyKey == null)
                    {
                        // Fills every setting that is still unset, not just this one. For example,
                        // if IsModal was set to true beforehand, the first read of FamilyKey fills
                        // the family key, placement and owner from metadata but keeps IsModal
                        // true.
                        UpdateViewComponentSettings();
                    }
                    return _familyKey.Value;
                }
            }
            set
            {
                lock (_sync)
                {
                    CheckIsNotSealed();
                    _familyKey = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [should apply activation strategy].
        /// </summary>
        /// <value>
        /// <c>true</c> if [should apply activation strategy]; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldApplyActivationStrategy
        {
            // Fixed at construction and read without the lock or sealing, since it has no setter.
            get
            {
                return _shouldApplyActivationStrategy;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [should apply position strategy].
        /// </summary>
        /// <value>
        /// <c>true</c> if [should apply position strategy]; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldApplyPositionStrategy
        {
            get
            {
                lock (_sync)
                {
                    Seal();
                    return _shouldApplyPositionStrategy;
                }
            }
            set
            {
                lock (_sync)
                {
                    CheckIsNotSealed();
                    _shouldApplyPositionStrategy = value;
                }
            }
        }

        /// <summary>
        /// Updates the view component settings.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Can not find component metadata</exception>
        private void UpdateViewComponentSettings()
        {
            var visitor = new MetadataReader();
            ComponentMetadata componentMetadata;
            // A component without a ComponentMetadata controller makes this throw, so reading
            // IsModal, OwnerSpecification, WindowPlacement or FamilyKey while it is still unset
            // throws too.
            if (!_uiComponent.TryGetController(out componentMetadata))
            {
                throw new InvalidOperationException("Can not find component metadata");
            }
            componentMetadata.Accept(visitor);

            // Each field is only filled while still unset, so values passed to setters before
            // sealing take priority over metadata.
            if (_familyKey == null)
            {
                _familyKey = componentMetadata.GetFamilyKey(null);
            }
            if (_isModal == null)
            {
                _isModal = visitor.IsModal;
            }
            if (!_windowPlacement.HasValue)
            {
                _windowPlacement = new Container<WindowPlacement?>(visitor.Placement);
            }
            if (_ownerSpecification == null)
            {
                _ownerSpecification = visitor.OwnerSpecification;
            }
        }

        private void Seal()
        {
            _sealLatch.TryEnter();
        }

        private void CheckIsNotSealed()
        {
            if (_sealLatch.IsClosed)
            {
                throw new InvalidOperationException(
                    "Can not update property values after they were read.");
            }
        }

        /// <summary>
        /// Shallow metadata visitor that copies window settings only from ViewComponentMetadata. If
        /// that Visit overload is never called for the component's metadata, IsModal stays false,
        /// Placement stays null and OwnerSpecification keeps its default value.
        /// </summary>
        private sealed class MetadataReader : BaseShallowMetadataVisitor
        {
            public bool IsModal { get; private set; }

            public WindowPlacement? Placement { get; private set; }

            public WindowOwnerOption OwnerSpecification { get; private set; }

            /// <summary>
            /// Visits the specified view component metadata.
            /// </summary>
            /// <param name="metadata">The view component metadata.</param>
            public override void Visit(ViewComponentMetadata metadata)
            {
                Placement = metadata.Placement;
                // A null IsModal on the metadata counts as not modal.
                IsModal = metadata.IsModal == true;
                OwnerSpecification = metadata.Owner;
            }
        }
    }
}
