using System;
using System.ComponentModel;

namespace BrariVan.Common
{
    /// <summary>
    /// A notification model that is disposed when its owner is done with it.
    /// </summary>
    public interface IDisposableNotificationModel : INotifyPropertyChanged, IDisposable
    {
    }
}
