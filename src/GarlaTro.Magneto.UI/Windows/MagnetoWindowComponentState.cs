/*
 * Holds a window's saved position, size, window state, group, title and several flags as an
 * immutable record for DataContract serialization under the contract name "MagnetoWindow". Code
 * that creates new state fills it through the constructor, and the getters only read the fields
 * back. When a payload is read, DataContractSerializer writes the private readonly fields directly
 * without calling the constructor. The DataMember names and Order values, not the field names,
 * therefore define the stored format, and changing them breaks reading existing data.
 */
namespace GarlaTro.Magneto.UI.Windows
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows;
    using GarlaTro.UI.Contracts.StateSerialization;

    [DataContract(Name = "MagnetoWindow")]
    [StateKeyTypeRedirect("GarlaTro.Magneto.UI.Windows.MagnetoWindowTabContainerState, GarlaTro.Magneto.UI")]
    internal sealed class MagnetoWindowComponentState
    {
        /// <summary>
        /// Members with IsRequired = true must be present when reading. A payload lacking one, such
        /// as Left, makes the serializer throw instead of leaving the value at 0.
        /// </summary>
        [DataMember(Name = "Left", IsRequired = true, Order = 0)]
        private readonly double _left;

        [DataMember(Name = "Top", IsRequired = true, Order = 1)]
        private readonly double _top;

        [DataMember(Name = "Width", IsRequired = true, Order = 2)]
        private readonly double _width;

        [DataMember(Name = "Height", IsRequired = true, Order = 3)]
        private readonly double _height;

        [DataMember(Name = "Active", IsRequired = true, Order = 4)]
        private readonly bool _isActive;

        [DataMember(Name = "WindowState", IsRequired = true, Order = 5)]
        private readonly WindowState _windowState;

        [DataMember(Name = "Group", IsRequired = true, Order = 6)]
        private readonly Guid _group;

        [DataMember(Name = "Title", IsRequired = true, Order = 7)]
        private readonly string _title;

        /// <summary>
        /// No member uses Order 8. The serializer only needs ascending Order values, not
        /// consecutive ones. Because this member is optional, a payload without it restores as
        /// false.
        /// </summary>
        [DataMember(Name = "ShouldSkipSplashOnRestore", IsRequired = false, Order = 9)]
        private readonly bool _shouldSkipSplashOnRestore;

        [DataMember(Name = "IsTitleOverriden", IsRequired = false, Order = 10)]
        private readonly bool _isTitleOverriden;

        [DataMember(Name = "Changed", IsRequired = true, Order = 11)]
        private readonly bool _isChanged;

        [DataMember(Name = "OpenedOn", IsRequired = true, Order = 12)]
        private readonly long _openedOn;

        /// <summary>
        /// Optional and nullable: a payload without PinnedOrder restores as null rather than 0, and
        /// one without IsTopmost, below, restores as false.
        /// </summary>
        [DataMember(Name = "PinnedOrder", IsRequired = false, Order = 13)]
        private readonly int? _pinnedOrder;

        [DataMember(Name = "IsTopmost", IsRequired = false, Order = 14)]
        private readonly bool _isTopmost;

        /// <summary>
        /// Used only to build new state, since deserialization bypasses it. Parameters follow the
        /// field order, and several bools sit side by side, so positional callers must keep that
        /// order exactly.
        /// </summary>
        public MagnetoWindowComponentState(double left, double top, double width, double height, bool isActive,
                                           WindowState windowState, Guid group, string title, bool shouldSkipSplashOnRestore,
                                           bool isTitleOverriden, bool isChanged, long openedOn, int? pinnedOrder, bool isTopmost)
        {
            _left = left;
            _top = top;
            _width = width;
            _height = height;
            _isActive = isActive;
            _windowState = windowState;
            _group = group;
            _title = title;
            _shouldSkipSplashOnRestore = shouldSkipSplashOnRestore;
            _isTitleOverriden = isTitleOverriden;
            _isChanged = isChanged;
            _openedOn = openedOn;
            _pinnedOrder = pinnedOrder;
            _isTopmost = isTopmost;
        }

        /// <summary>
        /// The getters only return the stored fields. There are no setters, so changing a saved
        /// state means building a new instance.
        /// </summary>
        public double Left { get { return _left; } }
        public double Top { get { return _top; } }
        public double Width { get { return _width; } }
        public double Height { get { return _height; } }
        public bool IsActive { get { return _isActive; } }
        public WindowState WindowState { get { return _windowState; } }
        public Guid Group { get { return _group; } }
        public string Title { get { return _title; } }
        public bool ShouldSkipSplashOnRestore { get { return _shouldSkipSplashOnRestore; } }
        public bool IsTitleOverriden { get { return _isTitleOverriden; } }
        public bool IsChanged { get { return _isChanged; } }
        public long OpenedOn { get { return _openedOn; } }
        public int? PinnedOrder { get { return _pinnedOrder; } }
        public bool IsTopmost { get { return _isTopmost; } }
    }
}
