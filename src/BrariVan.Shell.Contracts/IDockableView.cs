/*
 * A view with a title and availability that raises property-change notifications.
 */
using System.ComponentModel;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public interface IDockableView : INotifyPropertyChanged
    {
        string Title { get; }
        IAvailability Availability { get; }
    }
}
