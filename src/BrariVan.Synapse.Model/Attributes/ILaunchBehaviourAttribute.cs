namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Behaviour of the broker in case target application is not available
    /// </summary>
    public enum LaunchBehaviour
    {
        /// <summary>
        /// Launch target application only when it's not online
        /// </summary>
        LaunchIfTargetIsNotOnline,

        /// <summary>
        /// Do not attempt to launch target application
        /// </summary>
        DoNotLaunchTarget,

        /// <summary>
        /// Always launch target application
        /// </summary>
        AlwaysLaunchTarget,
    }

    /// <summary>
    /// Defines behaviour of the broker when launching
    /// </summary>
    public interface ILaunchBehaviourAttribute : IActionAttribute
    {
        /// <summary>
        /// <see cref="LaunchBehaviour"/>
        /// </summary>
        LaunchBehaviour LaunchBehaviour { get; }
    }
}
