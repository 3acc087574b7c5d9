namespace GarlaTro.UI.Contracts
{
    public enum UiPrerequisites
    {
        /// <summary>
        /// Members are used as keys for the prerequisites declared in WellKnownUiPrerequisites;
        /// renaming one changes the key it identifies.
        /// </summary>
        UiBuidling,
        UiFactoryProvider,
        Default,
        UiFactories,
        UniqueByParameterUiFactory,
        UiBuildingCompleted,
        UiFactoriesBuildingCompleted,
        // The UI thread's task factory is keyed by the default member (WellKnownUiPrerequisites.UiTaskFactory).
        UiThread = UiBuidling,
        MainUiThread = UiBuidling
    }
}
