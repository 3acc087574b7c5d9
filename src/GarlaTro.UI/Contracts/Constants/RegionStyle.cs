/*
 * Lists the visual styles a region can take; Default comes first, so it is the enum's zero value.
 */
namespace GarlaTro.UI.Contracts.Constants
{
  public enum RegionStyle
  {
    Default,
    Separator,
    Menu,
    Thick
  }
}
