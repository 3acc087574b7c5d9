/*
 * Defines tab badge contracts: every badge has a tooltip and raises property-change notifications,
 * while icon badges add one of five icon kinds and counter badges an integer.
 */
using System.ComponentModel;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Badges
{
    public enum BadgeIcons
    {
        Error,
        Warning,
        Info,
        Help,
        Ok
    }

    public interface ITabBadge : INotifyPropertyChanged
    {
        string Tooltip { get; set; }
    }

    public interface IIconTabBadge : ITabBadge
    {
        BadgeIcons Icon { get; set; }
    }

    public interface ICounterTabBadge : ITabBadge
    {
        void SetValue(int value);
        string PresentedValue { get; }
        int Value { get; }
    }
}
