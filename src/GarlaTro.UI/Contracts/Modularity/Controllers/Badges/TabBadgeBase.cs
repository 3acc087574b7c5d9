/*
 * Serializable base of tab badges that holds a tooltip and raises PropertyChanged. KnownType lists
 * IconTabBadge and CounterTabBadge so the data contract serializer accepts them where a
 * TabBadgeBase is expected.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Badges {
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using GarlaTro.Contracts;

  [DataContract]
  [KnownType(typeof(IconTabBadge))]
  [KnownType(typeof(CounterTabBadge))]
  public abstract class TabBadgeBase : ITabBadge {
    [DataMember]
    private string _tooltip;

    public string Tooltip {
      get => this._tooltip;
      // Raises PropertyChanged on every set, even when the value is unchanged.
      set {
        this._tooltip = value;
        OnPropertyChanged(Nameof<TabBadgeBase>.Property(tb => tb.Tooltip));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName) {
      // The null-conditional call does nothing when there are no subscribers.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
