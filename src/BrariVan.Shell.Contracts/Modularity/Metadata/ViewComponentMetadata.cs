using System;
using System.Runtime.Serialization;
using GarlaTro.UI.Contracts.Constants;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about view.
    /// </summary>
    [Serializable]
    [DataContract(Name = "view", Namespace = "autobahn")]
    public sealed class ViewComponentMetadata :
        BaseLeafMetadata
    {
        /// <summary>
        /// Each setting is nullable; null leaves the choice to whoever shows the view.
        /// </summary>
        [DataMember(Name = "isModal", IsRequired = true, Order = 0)]
        private readonly bool? _isModal;

        [DataMember(Name = "isActivated", IsRequired = true, Order = 1)]
        private readonly bool? _isActivated;

        [DataMember(Name = "isTopmost", IsRequired = true, Order = 2)]
        private readonly bool? _isTopmost;

        /// <summary>
        /// The contract name "resingMode" is part of stored data and must stay as spelled.
        /// </summary>
        [DataMember(Name = "resingMode", IsRequired = true, Order = 3)]
        private readonly SizingMode? _sizeMode;

        [DataMember(Name = "location", IsRequired = true, Order = 4)]
        private readonly WindowPlacement? _placement;

        [DataMember(Name = "buttons", IsRequired = true, Order = 5)]
        private readonly ViewButtons? _viewButtons;

        /// <summary>
        /// The owner is not nullable, so it always has a value, unlike the other settings.
        /// </summary>
        [DataMember(Name = "owner", IsRequired = true, Order = 6)]
        private readonly WindowOwnerOption _owner;

        /// <summary>
        /// The only optional member, so stored data without "isMaximized" still reads back.
        /// </summary>
        [DataMember(Name = "isMaximized", IsRequired = false, Order = 7)]
        private readonly bool? _isMaximized;

        /// <summary>
        /// Returns a new <see cref="ViewComponentMetadata"/> type.
        /// </summary>
        /// <param name="isModal">Indicates that view will is modal by default.</param>
        /// <param name="isActivated">Indicates that view will be active.</param>
        /// <param name="isTopmost">Indicates that the window will be above all another windows.</param>
        /// <param name="sizeMode">Specifies the mode that will be used to size the <see cref="Window"/>.</param>
        /// <param name="placement">Specifies how the window is to be displayed.</param>
        /// <param name="viewButtons">Specifies which buttons to display in the title bar of a window.</param>
        /// <param name="owner">The window owner.</param>
        /// <param name="isMaximized">Indicates that the window will be maximized.</param>
        public ViewComponentMetadata(
            bool? isModal,
            bool? isActivated,
            bool? isTopmost,
            SizingMode? sizeMode,
            WindowPlacement? placement,
            ViewButtons? viewButtons,
            WindowOwnerOption owner,
            bool? isMaximized)
        {
            // Values are kept as given; no check between combinations such as modal and topmost.
            _isModal        = isModal;
            _isActivated    = isActivated;
            _isTopmost      = isTopmost;
            _sizeMode       = sizeMode;
            _placement      = placement;
            _viewButtons    = viewButtons;
            _owner          = owner;
            _isMaximized    = isMaximized;
        }

        /// <summary>
        /// Get a boolean value that indicates whether is modal for window.
        /// </summary>
        public bool? IsModal => _isModal;

        /// <summary>
        /// Get a boolean value that indicates whether the window has activation.
        /// </summary>
        public bool? IsActivated => _isActivated;

        /// <summary>
        /// Gets a boolean value that indicates whether the window has on top of other windows.
        /// </summary>
        public bool? IsTopmost => _isTopmost;

        /// <summary>
        /// Gets the size mode for the window.
        /// </summary>
        public SizingMode? SizeMode => _sizeMode;

        /// <summary>
        /// Gets the position for view.
        /// </summary>
        public WindowPlacement? Placement => _placement;

        /// <summary>
        /// Gets the the buttons for window title bar.
        /// </summary>
        public ViewButtons? ViewButtons => _viewButtons;

        /// <summary>
        /// Gets the window owner.
        /// </summary>
        public WindowOwnerOption Owner => _owner;

        /// <summary>
        /// Gets a boolean value that indicates whether the window is maximized.
        /// </summary>

        public bool? IsMaximized => _isMaximized;

        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
