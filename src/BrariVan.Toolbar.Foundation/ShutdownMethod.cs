namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// How the toolbar is shut down or restarted: with or without asking the user, which layout is
    /// kept, and what is started afterwards.
    /// </summary>
    public enum ShutdownMethod
    {
        Standard,
        System,
        Execute,
        ForceShutdown,
        NoDialog,
        IfPossibleWithoutUIInteraction,
        PromptActive,
        PromptPassive,
        SilentActive,
        SilentPassive,
        SilentMode,
        MagnetoWs,
        Restart,
        CleanRestart,
        RestartWithoutLayout,
        RestartWithoutHealthCheck,
        BootsAfterPackageReady
    }
}
