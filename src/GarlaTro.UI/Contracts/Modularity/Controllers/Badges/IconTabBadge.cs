/*
 * Tab badge showing a BadgeIcons value; setting Icon stores it in the serialized field and raises
 * PropertyChanged.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Badges {
  using System.Runtime.Serialization;
  using GarlaTro.Contracts;

  [DataContract]
  public class IconTabBadge : TabBadgeBase, IIconTabBadge {
    [DataMember]
    private BadgeIcons _icon;

    public BadgeIcons Icon {
      get => this._icon;
      set {
        this._icon = value;
        OnPropertyChanged(Nameof<IconTabBadge>.Property(itb => itb.Icon));
      }
    }
  }
}
