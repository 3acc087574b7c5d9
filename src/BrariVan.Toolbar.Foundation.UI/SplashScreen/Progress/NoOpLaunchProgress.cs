namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    /// <summary>
    /// A no-operation implementation of <see cref="ILaunchProgress"/>.
    /// </summary>
    public class NoOpLaunchProgress : ILaunchProgress
    {
        /// <summary>
        /// Private so callers always share the single Instance rather than creating their own.
        /// </summary>
        private NoOpLaunchProgress() { }

        /// <summary>
        /// Deliberately discards every status, so startup runs without visible progress.
        /// </summary>
        public void Report(IProgressStatus value)
        {
        }

        public static readonly ILaunchProgress Instance = new NoOpLaunchProgress();
    }
}
