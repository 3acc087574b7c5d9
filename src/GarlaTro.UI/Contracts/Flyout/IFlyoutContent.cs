/*
 * Flyout content that accepts a native handle through SetHandle.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System;

  public interface IFlyoutContent
  {
    void SetHandle(IntPtr handle);
  }
}
