using System.ComponentModel;

namespace BrariVan.Controls
{
    /// <summary>
    /// An item of a checkable list: a value with a checked flag, a key and a display value.
    /// </summary>
    public interface ICheckableItem : INotifyPropertyChanged
    {
        object Item { get; }

        string Key { get; }

        bool IsChecked { get; set; }

        object DisplayValue { get; }
    }
}
