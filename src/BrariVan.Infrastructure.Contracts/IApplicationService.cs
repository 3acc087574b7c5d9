using System.ComponentModel;

namespace BrariVan.Infrastructure.Contracts 
{
    /// <summary>
    /// Implementers raise PropertyChanged so bound views notice when the load state changes.
    /// </summary>
    public interface IApplicationService : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether modules are loaded successfully
        /// </summary>
        bool ModulesLoadedSuccessfully { get; set; }
    }
}
