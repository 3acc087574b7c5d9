/*
 * Wraps one WindowLayoutData for the sharing checklist. It exposes the window's title and an
 * app-count label, both read from the DTO on each access, and a checked flag that raises
 * PropertyChanged only when the value really changes.
 */
using System.ComponentModel;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    /// <summary>
    /// One running window offered for sharing: its title, how many apps (tabs) it holds, and
    /// whether the user checked it.
    /// </summary>
    internal sealed class LayoutWindowCheckBoxViewModel : ILayoutWindowCheckBoxViewModel, INotifyPropertyChanged
    {
        private bool _isChecked;

        public LayoutWindowCheckBoxViewModel(WindowLayoutData data)
        {
            Data = data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Returning early on an equal value means the select-all loop raises no events for
                // boxes that are already in the requested state.
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public string WindowTitle => Data.WindowDto.Title;

        public string AppsCountString
        {
            get
            {
                // The tabs are counted on every read: 0 gives "0 apps", 1 gives "1 app", and 3
                // gives "3 apps".
                int count = Data.WindowDto.GetTabs().Count();
                return count == 1 ? "1 app" : count + " apps";
            }
        }

        public WindowLayoutData Data { get; }
    }
}
