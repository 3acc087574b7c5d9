namespace GarlaTro.UI.Contracts
{
  /// <summary>
  /// Named stages of UI building, from the factories through to the completed UI.
  /// </summary>
  public enum UiPrerequisites
  {
    Default,
    UniqueByParameterUiFactory,
    UiBuidling,
    UiFactoriesBuildingCompleted,
    UiBuildingCompleted
  }
}
