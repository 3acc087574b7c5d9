using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    /// <summary>
    /// Represents a request to display the splash screen.
    /// </summary>
    internal sealed class MissionControlSplashRequest : IMissionControlSplashRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MissionControlSplashRequest"/> class with the specified splash screen mode and springboard request.
        /// </summary>
        /// <param name="splashScreenMode">The splash screen mode.</param>
        /// <param name="request">The springboard request.</param>
        public MissionControlSplashRequest(SplashScreenMode splashScreenMode, ISplashRequest request)
        {
            // Neither argument is validated, so a null request is stored as given.
            SplashScreenMode = splashScreenMode;
            Request = request;
        }
        /// <summary>
        /// Gets the splash screen mode.
        /// </summary>
        /// <value>The splash screen mode.</value>
        public SplashScreenMode SplashScreenMode { get; private set; }
        /// <summary>
        /// Gets the springboard request.
        /// </summary>
        /// <value>The springboard request.</value>
        public ISplashRequest Request { get; private set; }
    }
}
