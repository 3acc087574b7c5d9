// GarlaTro.Magneto.New.Views.SplashHostWindow: the splash controller's WPF window, an ISplashWindow
// (SplashScreenService creates one per splash session on the session's own thread).
using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GarlaTro.Magneto.New.Views.Events;
using GarlaTro.Magneto.ViewModel;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.New.Views
{
    /// <summary>
    /// Hosts the splash screen control. The window is AnimationSizeCoefficient times the content's
    /// size while the show animation shrinks the content from the window's size to its own; the
    /// window's own moves (not those it is told to make), state changes, mouse presses and close
    /// are published as window events.
    /// </summary>
    internal partial class SplashHostWindow : ISplashWindow
    {
        /// <summary>
        /// One duration shared by the opacity animation and both scale animations, so all three end
        /// together.
        /// </summary>
        private static readonly Duration ShowAnimationDuration = new Duration(TimeSpan.FromMilliseconds(300));

        /// <summary>
        /// Events go synchronously to the observers subscribed at that moment; a Subject does not
        /// replay, so events raised before a subscription are not seen.
        /// </summary>
        private readonly Subject<ISplashWindowEvent> _events = new Subject<ISplashWindowEvent>();

        /// <summary>
        /// Built in code rather than in XAML; the constructor adds it to the content's
        /// AppIconPanel.
        /// </summary>
        private readonly Image _applicationIcon = new Image { Width = 32, Height = 32, Margin = new Thickness(4) };

        private readonly TextBlock _applicationName = new TextBlock { FontSize = 16, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };

        private readonly TextBlock _applicationVersion = new TextBlock { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// True only while SetWindowRect is assigning the bounds, so OnLocationChanged can tell the
        /// window's own moves from moves it was told to make.
        /// </summary>
        private bool _settingWindowRect;

        public SplashHostWindow()
        {
            InitializeComponent();
            // The named parts from XAML exist only after InitializeComponent, so the panel is
            // filled afterwards.
            SplashScreenContent.AppIconPanel.Children.Add(_applicationIcon);
            SplashScreenContent.AppIconPanel.Children.Add(_applicationName);
            SplashScreenContent.AppIconPanel.Children.Add(_applicationVersion);
        }

        /// <summary>
        /// Example: content of 400 by 300 starts drawn at 1.1 times that size, 440 by 330, and the
        /// show animation shrinks it back to 400 by 300.
        /// </summary>
        public double AnimationSizeCoefficient
        {
            get { return 1.1; }
        }

        private IntPtr Handle
        {
            // WindowInteropHelper gives IntPtr.Zero until the window's native window has been
            // created.
            get { return new WindowInteropHelper(this).Handle; }
        }

        public IDisposable Subscribe(IObserver<ISplashWindowEvent> observer)
        {
            return _events.Subscribe(observer);
        }

        public void SetWindowRect(Rect rect)
        {
            // The flag stays set across all four assignments; the finally clears it even if a
            // setter throws.
            _settingWindowRect = true;
            try
            {
                // Left and Top are assigned separately, so one call can raise LocationChanged
                // twice, and both are suppressed.
                Left = rect.Left;
                Top = rect.Top;
                Width = rect.Width;
                Height = rect.Height;
            }
            finally
            {
                _settingWindowRect = false;
            }
        }

        public void SetSplashScreenContentSize(Size rect)
        {
            // Sizes only the content; the window's own bounds come from SetWindowRect.
            ContentRoot.Width = rect.Width;
            ContentRoot.Height = rect.Height;
        }

        public void Enable()
        {
            IsEnabled = true;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        public void ShowTopMost()
        {
            // Topmost is set before Show, so the window appears above other windows from the
            // start.
            Topmost = true;
            Show();

            // The content fades in from transparent to opaque over the same duration.
            var opacity = new DoubleAnimation(0, 1, ShowAnimationDuration);
            var scale = new DoubleAnimation(AnimationSizeCoefficient, 1, ShowAnimationDuration);
            // The window hears of the end once, from the animation that finishes last.
            scale.Completed += (sender, args) => _events.OnNext(ShowAnimationCompletedSplashWindowEvent.Default);
            ContentRoot.BeginAnimation(OpacityProperty, opacity);
            ContentScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(AnimationSizeCoefficient, 1, ShowAnimationDuration));
            // X and Y use separate animations with equal durations; only the Y animation publishes
            // the completion event.
            ContentScale.BeginAnimation(ScaleTransform.ScaleYProperty, scale);
            ((Storyboard)FindResource("StartSequence")).Begin(this);
        }

        public void SetBehindWindow(IntPtr behindWindowHandle)
        {
            // A topmost window stays above every other; it leaves the topmost band to go behind.
            Topmost = false;
            WinApi.InsertWindowAfter(Handle, behindWindowHandle);
        }

        public void SetStage(IStageViewModel stage)
        {
            // The stage view model goes to the content control, which presents it.
            SplashScreenContent.ActiveStage = stage;
        }

        public void SetApplicationName(string applicationName)
        {
            _applicationName.Text = applicationName;
        }

        public void SetApplicationVersion(string applicationVersion)
        {
            _applicationVersion.Text = applicationVersion;
        }

        public void SetApplicationIcon(ImageSource icon)
        {
            _applicationIcon.Source = icon;
        }

        public void SetBrandIcon(ImageSource icon)
        {
            SplashScreenContent.BrandImage.Source = icon;
        }

        public void SetSnapshot(ImageSource icon)
        {
            SnapshotImage.Source = icon;
        }

        public void BringWindowToFront()
        {
            WinApi.BringToFront(Handle);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Moves made by SetWindowRect stop here; every other move is published with the new
            // Left and Top.
            if (_settingWindowRect)
            {
                return;
            }

            _events.OnNext(new PositionChangedSplashWindowEvent(new Point(Left, Top)));
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            _events.OnNext(StateChangedSplashWindowEvent.Default);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _events.OnNext(MouseLeftButtonDownSplashWindowEvent.Default);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Base runs first, so the window's own Closing handlers have already run when the
            // event is published.
            base.OnClosing(e);
            // The subject delivers synchronously, so an observer that sets Cancel on these
            // arguments still stops the close.
            _events.OnNext(new ClosingSplashWindowEvent(e));
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Published after the base call, once the window has closed.
            _events.OnNext(ClosedSplashWindowEvent.Default);
        }
    }
}
