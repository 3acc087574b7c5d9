namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using GarlaTro.UI.Modularity.Controllers;

  /// <summary>
  /// This component part offers key input.
  /// </summary>
  public interface IInputComponentPart
  {
    /// <summary>
    /// Raised for key presses.
    /// </summary>
    event EventHandler<KeyPressedEventArgs> KeyPressed;
  }
}
