namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;

  public interface IClosingProtocolController
  {
    /// <summary>
    /// Gets fired when a window wants to close and has unsaved changes.
    /// Responds to it with <see cref="ClosingActionPerformed"/>.
    /// 
    /// Truely only use this if there are really unsaved changes,
    /// that would get lost upon closing.
    /// </summary>
    event Action<OnBeforeCloseWarningDto> OnBeforeClose;

    /// <summary>
    /// Gets fired when a window wants to close and needs something done.
    /// For example an spinner overlay has to be displayed.
    /// Responds to it with <see cref="ClosingActionPerformed"/>.
    /// 
    /// Only use this if a close action can be really aborted by this message.
    /// </summary>
    event Action PerformClosingAction;

    /// <summary>
    /// Confirming that <see cref="OnBeforeClose"/> or <see cref="PerformClosingAction"/>
    /// action has been processed.
    /// </summary>
    void ClosingActionPerformed();

    /// <summary>
    /// Is true if protocol has been runned through totally. In this case 
    /// all error parameter has been resolved. This value can no longer be reset to false.
    /// </summary>
    bool IsClosed { get; }
  }
}
