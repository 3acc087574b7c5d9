/*
 * Code-behind for a splash view that plays a one-time initialise animation and then a transition
 * animation each time the bound active stage changes. Changing StartSequence begins the initialise
 * storyboard; when it completes, _initialisationPlayed becomes true and any stage that arrived
 * earlier is switched to. Stage changes before then are parked in a single deferred slot, so only
 * the latest survives. The transition is chosen from the new stage type and, for finite stages,
 * from the stage type recorded at the previous switch.
 */
namespace GarlaTro.Magneto.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    using ViewModel;

    /// <summary>
    /// View which represents splash screen
    /// </summary>
    internal partial class SplashScreen
    {
        #region Static Fields

        /// <summary>Dependency property for StartSequence to mark start of the animation</summary>
        private static readonly DependencyProperty StartSequenceProperty =
            DependencyProperty.Register(
                "StartSequence",
                typeof(bool),
                typeof(SplashScreen),
                new PropertyMetadata(false, StartSequenceTriggered));

        /// <summary>Dependency property for ActiveStage to change the behaviour of the animation</summary>
        private static readonly DependencyProperty ActiveStageProperty =
            DependencyProperty.Register(
                "ActiveStage",
                typeof(IStageViewModel),
                typeof(SplashScreen),
                new PropertyMetadata(default(IStageViewModel), ActiveStageChanged));

        #endregion

        #region Fields

        /// <summary>Mark that initialisation animation was already played</summary>
        private bool _initialisationPlayed;

        /// <summary>Deferred stage</summary>
        private IStageViewModel _defferedStage;

        /// <summary>Stories for the animation from initialisation to indefinite</summary>
        private Storyboard _indefiniteToIndefiniteStoryboard;

        /// <summary>Stories for the animation from initialisation to finite</summary>
        private Storyboard _indefiniteToFiniteStoryboard;

        /// <summary>Stories for the animation from finite to finite</summary>
        private Storyboard _finiteToFiniteStoryboard;

        /// <summary>Current stage</summary>
        private StageType _currentStage;

        #endregion

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="SplashScreen" /> class.</summary>
        public SplashScreen()
        {
            // Starts false so stage changes are deferred until the initialise storyboard's
            // Completed handler sets it.
            this._initialisationPlayed = false;

            this.InitializeComponent();
        }

        #endregion

        #region Instance Properties

        /// <summary>Gets or sets the active stage</summary>
        [Bindable(true)]
        public IStageViewModel ActiveStage
        {
            get
            {
                return (IStageViewModel)this.GetValue(ActiveStageProperty);
            }

            set
            {
                // Going through SetValue raises ActiveStageChanged with the old and new values,
                // which drives the text and the animation.
                this.SetValue(ActiveStageProperty, value);
            }
        }

        #endregion

        #region Instance Methods

        /// <inheritdoc/>
        protected override void OnInitialized(EventArgs e)
        {
            // The resource lookups below need LayoutRoot, which InitializeComponent creates from
            // the XAML.
            base.OnInitialized(e);

            // FindResource throws if the key is missing, so each storyboard name must exist in
            // LayoutRoot's resources or above it.
            this._indefiniteToFiniteStoryboard =
                (Storyboard)this.LayoutRoot.FindResource(IndefiniteToFiniteSequenceName);

            this._indefiniteToIndefiniteStoryboard =
                (Storyboard)this.LayoutRoot.FindResource(IndefiniteToIndefiniteSequenceName);

            this._finiteToFiniteStoryboard =
                (Storyboard)this.LayoutRoot.FindResource(FiniteToFiniteSequenceName);

            // Normally does nothing here because the initialise animation cannot have finished
            // yet; it switches only if the flag is already true and a stage is waiting.
            this.ProcessDeferred();
        }

        /// <summary>
        /// WPF calls this only when ActiveStage's value actually changes, passing both the old and
        /// new values.
        /// </summary>
        private static void ActiveStageChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs arguments)
        {
            var screen = (SplashScreen)dependencyObject;
            var newStage = (IStageViewModel)arguments.NewValue;
            var previousStage = (IStageViewModel)arguments.OldValue;

            screen.ProcessStage(newStage, previousStage);
        }

        /// <summary>
        /// Runs whenever StartSequence changes value, in either direction, and each run begins the
        /// initialise storyboard with a fresh Completed handler.
        /// </summary>
        private static void StartSequenceTriggered(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var screen = (SplashScreen)dependencyObject;

            // Fetched on each trigger rather than cached like the transition storyboards.
            Storyboard storyboard = (Storyboard)screen.LayoutRoot.FindResource(InitialiseSequenceName);

            storyboard.Completed += InitialiseStoryCompleted(screen, storyboard);
            // Begun with the screen as containing object so target names in the storyboard resolve
            // in this control's name scope.
            storyboard.Begin(screen);
        }

        /// <summary>
        /// The closure captures the screen so the static Completed handler knows which screen to
        /// notify.
        /// </summary>
        private static EventHandler InitialiseStoryCompleted(SplashScreen screen, Storyboard storyboard)
        {
            return (_, __) => StoryboardOnCompleted(screen, storyboard);
        }

        private static void StoryboardOnCompleted(SplashScreen screen, Storyboard storyboard)
        {
            screen.OnInitialisationPlayed();
            storyboard.Completed -= InitialiseStoryCompleted(screen, storyboard);
        }

        private void OnInitialisationPlayed()
        {
            this._initialisationPlayed = true;

            this.ProcessDeferred();
        }

        private void ProcessStage(IStageViewModel newStage, IStageViewModel previousStage)
        {
            // Shows the message of the stage being replaced, or empty when there was none, and
            // this happens even while the switch itself is deferred; e.g. moving away from a stage
            // with message "Loading" puts "Loading" here.
            this.FirstTextBlock.Text = previousStage != null ? previousStage.Message : string.Empty;
            if (!this._initialisationPlayed)
            {
                // Only one stage is kept: if stages A then B arrive before initialisation
                // finishes, B overwrites A and only B's transition plays later. A null new stage
                // is stored too and leaves nothing to switch to.
                this._defferedStage = newStage;
                return;
            }

            // do switch
            this.SwitchStage(newStage);
        }

        private void ProcessDeferred()
        {
            if (!this._initialisationPlayed)
            {
                return;
            }

            // Nothing to do when no stage arrived before initialisation ended, or when the last
            // one set was null.
            if (this._defferedStage != null)
            {
                // switch
                this.SwitchStage(this._defferedStage);

                // Cleared after switching so a later ProcessDeferred call does not replay the same
                // transition.
                this._defferedStage = null;
            }
        }

        /// <summary>
        /// Needs a non-null stage and the storyboards loaded in OnInitialized; any StageType other
        /// than Indefinite or Finite throws before _currentStage is updated.
        /// </summary>
        private void SwitchStage(IStageViewModel stage)
        {
            var stageType = stage.Type;

            switch (stageType)
            {
                case StageType.Indefinite:
                    // Every move into an indefinite stage uses the same storyboard, whatever stage
                    // is being left.
                    SwitchToIndefinite();
                    break;
                case StageType.Finite:
                    SwitchToFinite();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Recorded after the animation starts so the next SwitchToFinite can pick its
            // transition from the stage being left.
            this._currentStage = stage.Type;
        }

        private void SwitchToIndefinite()
        {
            this._indefiniteToIndefiniteStoryboard.Begin(this);
        }

        private void SwitchToFinite()
        {
            // Defaults to the indefinite-to-finite storyboard and swaps it only when leaving a
            // finite stage; e.g. Indefinite then Finite plays IndefiniteToFinite, while Finite
            // then Finite plays FiniteToFinite.
            Storyboard storyboard = this._indefiniteToFiniteStoryboard;
            var currentStage = this._currentStage;
            switch (currentStage)
            {
                case StageType.Indefinite:

                    break;
                case StageType.Finite:
                    storyboard = this._finiteToFiniteStoryboard;
                    break;
                default:
                    // An unrecognised recorded stage type throws instead of playing an animation.
                    throw new ArgumentOutOfRangeException();
            }

            // Begun against this control so named targets in the storyboard resolve in its name
            // scope.
            storyboard.Begin(this);
        }

        #endregion

        /// <summary>
        /// These are resource keys looked up on LayoutRoot; each must match an x:Key in the XAML.
        /// </summary>
        private const string InitialiseSequenceName = "InitialiseSequence";

        private const string IndefiniteToIndefiniteSequenceName = "IndefiniteToIndefiniteSequence";

        private const string IndefiniteToFiniteSequenceName = "IndefiniteToFiniteSequence";

        private const string FiniteToFiniteSequenceName = "FiniteToFiniteSequence";
    }
}
