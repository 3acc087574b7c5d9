/*
 * Wraps each offered location in an item that carries its own selection flag, and turns the Launch
 * and Cancel commands into a response and a closed dialog. Launch reads the first flagged item
 * together with the "always" option. The response stays Default unless Launch ran.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog
{
    /// <summary>
    /// Lets the user pick one of the app's locations; Launch answers with the selected one,
    /// Cancel (or closing the window) with <see cref="LocationSelectionResponse.Default" />.
    /// </summary>
    internal class LocationSelectionDialogViewModel : DialogViewModelBase, ILocationSelectionDialogViewModel
    {
        private readonly string _appName;
        private bool _useSelectedConfigurationAlways;

        public LocationSelectionDialogViewModel(string appName, IEnumerable<AppLocation> locationOptions)
        {
            _appName = appName;
            // ToArray makes the items once; a lazy query would make new items on each pass and
            // lose the flags the view sets.
            Locations = locationOptions.Select(location => new LocationItemViewModel(location)).ToArray();
            // The first location starts selected, so Launch always has a choice.
            if (Locations.FirstOrDefault() is LocationItemViewModel first)
                first.IsSelected = true;
            LaunchCommand = new ActionCommand(() =>
            {
                // With no location offered, nothing is selected and the response carries a null
                // location. The response is set before Close, so it is ready when the dialog ends.
                Response = new LocationSelectionResponse(Locations.FirstOrDefault(l => l.IsSelected)?.Location, UseSelectedConfigurationAlways);
                Close(true);
            });
            // Cancel leaves Response at its Default.
            CancelCommand = new ActionCommand(() => Close(false));
        }

        public override string Title => $"{_appName} – Select Configuration";

        public LocationSelectionResponse Response { get; private set; } = LocationSelectionResponse.Default;

        public IEnumerable<ILocationViewModel> Locations { get; }

        public string UseSelectedConfigurationAlwaysText => $"Always launch {_appName} with this configuration";

        public bool UseSelectedConfigurationAlways
        {
            get => _useSelectedConfigurationAlways;
            set
            {
                if (value == _useSelectedConfigurationAlways)
                    return;
                _useSelectedConfigurationAlways = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand LaunchCommand { get; }

        /// <summary>
        /// The item for one location; IsSelected is the only state the view changes, and it
        /// notifies only on real changes.
        /// </summary>
        private sealed class LocationItemViewModel : Common.NotifyPropertyChanged, ILocationViewModel
        {
            private bool _isSelected;

            public LocationItemViewModel(AppLocation location)
            {
                Location = location;
            }

            public AppLocation Location { get; }

            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    if (value == _isSelected)
                        return;
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
