using System.ComponentModel;

namespace BrariVan.Common
{
    /// <summary>
    /// Provides an availability state with change notification.
    /// </summary>
    public interface IAvailability : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is available.
        /// </summary>
        bool Available { get; set; }
    }
}
