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
        UiFactoriesBuildingCompleted
    }
}
