/*
 * Mutable settings for opening a window. The constructor sets the defaults: centered, activated,
 * not topmost, automatic sizing, unbounded maximum size and a new WindowKey.
 */
namespace BrariVan.Shell.Contracts
{
    public sealed class WindowDescriptor
    {
        public WindowDescriptor()
        {
            WindowDecoration = WindowDecoration.Abfx2Style;
            DefaultPlacement = WindowPlacement.Centered;
            ShowActivated = true;
            ShowTopmost = false;
            SizingMode = SizingMode.Auto;
            IsSizeControlled = false;

            // NaN for the initial width and height, infinite maxima and zero minima match WPF's
            // own defaults for Width, Height, MaxWidth, MaxHeight, MinWidth and MinHeight.
            InitialWidth = double.NaN;
            InitialHeight = double.NaN;
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;
            MinWidth = 0;
            MinHeight = 0;
            // A bare WindowKey compares by reference, so each descriptor's default key differs
            // from every other key.
            WindowKey = new WindowKey();
        }

        public bool IsDialog { get; set; }

        /// <summary>
        /// Derived from DefaultPlacement: true for any placement except Manual. Setting true forces
        /// Centered, replacing any other non-manual placement, and setting false forces Manual.
        /// </summary>
        public bool AutoAdjustPosition
        {
            get
            {
                return DefaultPlacement != WindowPlacement.Manual;
            }
            set
            {
                DefaultPlacement = value ? WindowPlacement.Centered : WindowPlacement.Manual;
            }
        }

        public WindowKey WindowKey { get; set; }

        public WindowDecoration WindowDecoration { get; set; }

        public bool SingleInstanceVisible { get; set; }

        public WindowPlacement DefaultPlacement { get; set; }

        public bool ShowActivated { get; set; }

        public bool ShowTopmost { get; set; }

        public double InitialWidth { get; set; }

        public double InitialHeight { get; set; }

        public double MaxWidth { get; set; }

        public double MaxHeight { get; set; }

        public double MinWidth { get; set; }

        public double MinHeight { get; set; }

        public SizingMode SizingMode { get; set; }

        public bool IsSizeControlled { get; set; }
    }
}
