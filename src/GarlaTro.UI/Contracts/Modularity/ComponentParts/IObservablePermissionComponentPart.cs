namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;

  /// <summary>
  /// In case an <see cref="IContentComponentPart"/> wants to observe the permission.
  /// </summary>
  public interface IObservablePermissionComponentPart
  {
    /// <summary>
    /// This must be "nullable" in case the <see cref="IContentComponentPart"/> wants
    /// to organize permissions on subelements. 
    /// If null - the component controller provides a fallback implementation of
    /// <see cref="IPermissionComponentPart"/>, so it can deliver its permission.
    /// </summary>
    IObservable<bool> ObservablePermission { get; set; }
  }
}
