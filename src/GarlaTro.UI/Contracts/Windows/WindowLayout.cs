/*
 * Records one window's saved layout for data contract serialization: position and size, activation
 * and window state, title, a screenshot, and flags for splash skipping, title override, changes,
 * pin order and topmost. The object is immutable. Create varies it by copying every value and
 * swapping the screenshot.
 */
namespace GarlaTro.UI.Contracts.Windows
{
    using System.Runtime.Serialization;
    using System.Windows;

    /// <summary>
    /// The contract name and each member's Name and Order fix the stored format. C# fields can be
    /// renamed, but those strings and orders must stay; for instance, _isActive is stored as
    /// "Active" and _isChanged as "Changed".
    /// </summary>
    [DataContract(Name = "WindowLayout")]
    public sealed class WindowLayout
    {
        #region Constants and Fields

        /// <summary>
        /// Members 0 to 7, 10 and 11 are required, so stored data missing any of them fails to
        /// deserialize.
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

        [DataMember(Name = "Title", IsRequired = true, Order = 6)]
        private readonly string _title;

        [DataMember(Name = "Screenshot", IsRequired = true, Order = 7)]
        private readonly byte[] _screenshot;

        /// <summary>
        /// Optional member: data saved without it still loads, and the field then keeps its default
        /// value of false.
        /// </summary>
        [DataMember(Name = "ShouldSkipSplashOnRestore", IsRequired = false, Order = 8)]
        private readonly bool _shouldSkipSplashOnRestore;

        [DataMember(Name = "IsTitleOverriden", IsRequired = false, Order = 9)]
        private readonly bool _isTitleOverriden;

        [DataMember(Name = "Changed", IsRequired = true, Order = 10)]
        private readonly bool _isChanged;

        [DataMember(Name = "OpenedOn", IsRequired = true, Order = 11)]
        private readonly long _openedOn;

        /// <summary>
        /// Nullable, so a window with no pin order is told apart from one pinned at position 0; a
        /// missing value loads as null.
        /// </summary>
        [DataMember(Name = "PinnedOrder", IsRequired = false, Order = 12)]
        private readonly int? _pinnedOrder;

        [DataMember(Name = "IsTopmost", IsRequired = false, Order = 13)]
        private readonly bool _isTopmost;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// No argument is checked, and the screenshot array is stored as given, not copied.
        /// </summary>
        public WindowLayout(
            double left,
            double top,
            double width,
            double height,
            bool isActive,
            WindowState windowState,
            string title,
            byte[] screenshot,
            bool shouldSkipSplashOnRestore,
            bool isTitleOverriden,
            bool isChanged,
            long openedOn,
            int? pinnedOrder,
            bool isTopmost)
        {
            this._left = left;
            this._top = top;
            this._width = width;
            this._height = height;
            this._isActive = isActive;
            this._windowState = windowState;
            this._title = title;
            this._screenshot = screenshot;
            this._shouldSkipSplashOnRestore = shouldSkipSplashOnRestore;
            this._isTitleOverriden = isTitleOverriden;
            this._isChanged = isChanged;
            this._openedOn = openedOn;
            this._pinnedOrder = pinnedOrder;
            this._isTopmost = isTopmost;
        }

        #endregion

        #region Properties

        public double Left
        {
            get
            {
                return this._left;
            }
        }

        public double Top
        {
            get
            {
                return this._top;
            }
        }

        public double Width
        {
            get
            {
                return this._width;
            }
        }

        public double Height
        {
            get
            {
                return this._height;
            }
        }

        /// <summary>
        /// Built on each read from the stored values. WPF's Rect throws for a negative width or
        /// height, so such stored values fail here and not at load time.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return new Rect(this._left, this._top, this._width, this._height);
            }
        }

        public bool IsActive
        {
            get
            {
                return this._isActive;
            }
        }

        public WindowState WindowState
        {
            get
            {
                return this._windowState;
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] Screenshot
        {
            get
            {
                return this._screenshot;
            }
        }

        public bool ShouldSkipSplashOnRestore
        {
            get
            {
                return this._shouldSkipSplashOnRestore;
            }
        }

        public bool IsTitleOverriden
        {
            get
            {
                return this._isTitleOverriden;
            }
        }

        public bool IsChanged
        {
            get
            {
                return this._isChanged;
            }
        }

        public long OpenedOn
        {
            get
            {
                return this._openedOn;
            }
        }

        public int? PinnedOrder
        {
            get
            {
                return _pinnedOrder;
            }
        }

        public bool IsTopmost
        {
            get
            {
                return this._isTopmost;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Copies every property into a new layout and uses the given screenshot in place of the
        /// current one, leaving this object unchanged. Any field added to the class must also be
        /// passed here, or it is lost on copy.
        /// </summary>
        public WindowLayout Create(byte[] screenshot)
        {
            return new WindowLayout(
                this.Left,
                this.Top,
                this.Width,
                this.Height,
                this.IsActive,
                this.WindowState,
                this.Title,
                screenshot,
                this.ShouldSkipSplashOnRestore,
                this.IsTitleOverriden,
                this.IsChanged,
                this.OpenedOn,
                this.PinnedOrder,
                this.IsTopmost);
        }

        #endregion
    }
}
