/*
 * FlyoutType names the kinds of flyout and is marked for data contract serialization, so its
 * members travel by name. IFlyout shows itself asynchronously and completes with a FlyoutResult,
 * exposes its view model and reports its rectangle.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System.Drawing;
  using System.Runtime.Serialization;
  using System.Threading.Tasks;
  using GarlaTro.UI.Windows;
  using System;

  [DataContract]
  public enum FlyoutType
  {
    [EnumMember] UserChoice,
    [EnumMember] ShareLayout,
    [EnumMember] WindowRename,
    [EnumMember] WindowSaveAs,
    [EnumMember] Preloader,
    [EnumMember] CloseLayout,
    [EnumMember] RenameLayout,
    [EnumMember] WhatsNew,
    [EnumMember] UnspecifiedGenericFlyout,
  }

  public interface IFlyout
  {
    /// <summary>
    /// All three parameters are optional, so ShowAsync() with no arguments is valid; the callback
    /// receives an IntPtr.
    /// </summary>
    Task<FlyoutResult> ShowAsync(IWindow parentWindow = null, Rectangle? parentRectangle = null, Action<IntPtr> onContentRenderedAction = null);
    IFlyoutViewModel ViewModel { get; }
    Rectangle GetRectangle();
  }
}
