namespace GarlaTro.Contracts
{
    /// <summary>
    /// Defines constants for command line arguments.
    /// </summary>
    public static class CommandLineArguments
    {
        /// <summary>   The software rendering parameter name. </summary>
        public const string ForceSoftwareRenderingParameterName = "softwareRendering";

        /// <summary>   Name of the enable gestures parameter. </summary>
        public const string EnableGesturesParameterName = "enableGestures";

        /// <summary>   Name of the enable avalon dock hook parameter. </summary>
        public const string EnableAvalonDockHook = "enableAvalonDockHook";
    }
}
