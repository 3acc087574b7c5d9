namespace GarlaTro.Magneto.Contracts
{
    using System.Windows.Media;

    /// <summary>
    /// Parameters of the splash screen. Immutable type.
    /// </summary>
    public sealed class SplashRequest : ISplashRequest
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="SplashRequest" /> class.</summary>
        /// <param name="applicationInfo">Application information</param>
        /// <param name="windowInfo">The window information.</param>
        /// <param name="initialStage">The initial stage.</param>
        /// <param name="snapshot">The snapshot.</param>
        public SplashRequest(IApplicationInfo applicationInfo, IWindowInfo windowInfo, IStage initialStage, ImageSource snapshot)
        {
            // Application info, window info and initial stage are stored without checks.
            this.ApplicationInfo = applicationInfo;
            this.WindowInfo = windowInfo;

            // The snapshot is optional and Snapshot stays null without one. When given, it is
            // frozen, which locks the caller's instance, and an image that cannot be frozen
            // throws.
            if (snapshot != null)
            {
                snapshot.Freeze();

                this.Snapshot = snapshot;
            }

            this.InitialStage = initialStage;
        }

        /// <inheritdoc/>
        /// <exclude />
        public SplashRequest(IApplicationInfo applicationInfo, IWindowInfo windowInfo, IStage initialStage)
            : this(applicationInfo, windowInfo, initialStage, null)
        {
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public IApplicationInfo ApplicationInfo { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public IWindowInfo WindowInfo { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public ImageSource Snapshot { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public IStage InitialStage { get; private set; }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            // Doubled braces print literal braces around each nested value, e.g. "window info:
            // {Rect: {...}, ...}".
            return string.Format("Application info: {{{0}}}, window info: {{{1}}}, initial stage: {{{2}}}", this.ApplicationInfo, this.WindowInfo, this.InitialStage);
        }

        #endregion
    }
}
