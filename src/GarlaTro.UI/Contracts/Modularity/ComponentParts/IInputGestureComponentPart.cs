namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Windows.Input;

  /// <summary>
  /// This component part can be used to set a <see cref="InputGesture"/>.
  /// at component level
  /// </summary>
  public interface IInputGestureComponentPart
  {
    /// <summary>
    /// The gesture used to invoke this component.
    /// </summary>
    InputGesture InputGesture { get; set; }
  }
}
