/*
 * Tab badge showing a number, abbreviated to whole thousands, millions or billions for display;
 * both the raw and the presented value are serialized.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Badges {
  using System.Runtime.Serialization;
  using BrariVan.Common;
  using GarlaTro.Contracts;

  [DataContract]
  public class CounterTabBadge : TabBadgeBase, ICounterTabBadge {
    private const int K = 1000;

    private const int M = K * K;

    private const int G = M * K;

    [DataMember]
    private string _presentedValue;

    [DataMember]
    private int _value;

    /// <summary>
    /// Truncating integer division picks the scale: 999 gives "999", 1500 gives "1K", -2500 gives
    /// "-2K", 2,500,000 gives "2M" and int.MaxValue gives "2G". Math.Abs(int.MinValue) throws
    /// OverflowException.
    /// </summary>
    public void SetValue(int value) {
      // Only PresentedValue raises PropertyChanged; Value changes without a notification.
      this._value = value;

      if (System.Math.Abs(value) < K) {
        this.PresentedValue = value.ToString();
        return;
      }

      if (System.Math.Abs(value) < M) {
        this.PresentedValue = $"{value / K}K";
        return;
      }

      if (System.Math.Abs(value) < G) {
        this.PresentedValue = $"{value / M}M";
        return;
      }

      this.PresentedValue = $"{value / G}G";
    }

    public string PresentedValue {
      get => this._presentedValue;
      private set {
        this._presentedValue = value;
        OnPropertyChanged(Nameof<CounterTabBadge>.Property(ctb => ctb.PresentedValue));
      }
    }

    public int Value {
      get => this._value;
    }
  }
}
