/*
 * Position as Left and Top and as a combined Point, all settable, with a single LocationChanged
 * event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using System.Windows;

  public interface ILocationComponentPart
  {
    event EventHandler LocationChanged;

    double Left { get; set; }

    double Top { get; set; }

    Point Location { get; set; }
  }
}
