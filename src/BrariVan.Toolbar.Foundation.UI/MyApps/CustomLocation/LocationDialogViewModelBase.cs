/*
 * Shared logic for the create and edit location dialogs. It holds the name, URL and switch-to flag
 * that the view binds to, and validates them through IDataErrorInfo and the Apply command's
 * can-execute check. On Apply it hands off to the subclass and then may make the location the
 * app's default. Subclasses supply the title, the uniqueness rule, whether switching is enabled
 * and the actual cache update. Each change to the name or URL re-raises validation notifications
 * and refreshes the Apply command.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    abstract class LocationDialogViewModelBase : DialogViewModelBase, ILocationDialogViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Names longer than 32 characters fail validation, and a null name counts as length zero.
        /// </summary>
        private const int MaximumAllowedLocationName = 32;
        protected readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private string _locationName;
        private string _locationUrl;
        private bool _switchToThisLocation;
        /// <summary>
        /// Property names resolved from the interface expressions and compared with the indexer's
        /// argument to choose which field to validate.
        /// </summary>
        private static readonly string LocationNameProperty = PropertySupport.GetParameterName<ILocationDialogViewModel, string>(x => x.LocationName);
        private static readonly string LocationUrlProperty = PropertySupport.GetParameterName<ILocationDialogViewModel, string>(x => x.LocationUrl);

        public abstract bool SwitchToThisLocationEnabled { get; }

        protected abstract void ApplyLocationChange();

        protected abstract bool IsNameUnique();

        protected IToolbarApp ToolbarApp { get; }

        protected IAppsCache AppsCache { get; }

        protected LocationDialogViewModelBase(IToolbarApp toolbarApp, 
            IAppsCache appsCache,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            ToolbarApp = toolbarApp;
            AppsCache = appsCache;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;

            // Dialogs start with switching to the created or edited location turned on.
            SwitchToThisLocation = true;
            // Apply saves first and then closes with a true result, and the command is enabled
            // only while CanApply holds.
            ApplyCommand = new ActionCommand(() =>
            {
                Apply();
                Close(true);
            }, CanApply);

            CancelCommand = new ActionCommand(() =>
            {
                Close(false);
            });
        }

       
        public string LocationName
        {
            get { return _locationName; }
            set
            {
                if (value == _locationName)
                {
                    return;
                }
                _locationName = value;
                // Notifies the indexer and Error as well as the property itself, then re-queries
                // CanApply, so the error text and the Apply button follow every keystroke.
                OnPropertyChanged("Item");
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged();
                ((ActionCommand)ApplyCommand).RaiseCanExecuteChanged();
            }
        }

        public string LocationUrl
        {
            get { return _locationUrl; }
            set
            {
                if (value == _locationUrl)
                {
                    return;
                }
                _locationUrl = value;
                OnPropertyChanged("Item");
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged();
                ((ActionCommand)ApplyCommand).RaiseCanExecuteChanged();
            }
        }

        public bool SwitchToThisLocation
        {
            get { return _switchToThisLocation; }
            set
            {
                if (value == _switchToThisLocation)
                {
                    return;
                }
                _switchToThisLocation = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand ApplyCommand { get; }

        /// <summary>
        /// Apply needs a non-empty name, an absolute URL, a unique name and a name of at most 32
        /// characters.
        /// </summary>
        private bool CanApply()
        {
            var isEmptyLocationName = string.IsNullOrEmpty(LocationName);
            var isLocationUrlValid = IsValidUrl(LocationUrl);
            return !isEmptyLocationName && isLocationUrlValid && IsNameUnique() && IsNameLengthAcceptable();
        }

        public string this[string propertyName]
        {
            get
            {
                if (propertyName == LocationNameProperty)
                {
                    if (!IsNameUnique())
                    {
                        return "Location name should be unique";
                    }
                    else if (!IsNameLengthAcceptable())
                    {
                        // For example, a 40-character name gives 40 - 32 = 8, so the message
                        // reports 8 extra characters.
                        var exceedsBy = LocationName.Length - MaximumAllowedLocationName;
                        return $"Location name exceeds maximum length of {MaximumAllowedLocationName} by {exceedsBy} characters";
                    }
                    return null;
                }
                else if (propertyName == LocationUrlProperty)
                {
                    // An empty URL shows no message, so an untouched field is not flagged, but
                    // Apply stays disabled for it through CanApply.
                    if (!string.IsNullOrEmpty(LocationUrl) && !IsValidUrl(LocationUrl))
                    {
                        return "Url is incorrect";
                    }

                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only the name's error feeds Error, so URL problems appear only through the indexer.
        /// </summary>
        public string Error => this[LocationNameProperty];

        /// <summary>
        /// Only absolute URIs pass, so a relative path such as "app/home" is rejected.
        /// </summary>
        private static bool IsValidUrl(string url) => 
            Uri.TryCreate(url, UriKind.Absolute, out var uri);

        /// <summary>
        /// The subclass change runs first, so when switching is on the default is set by the name
        /// that was just saved.
        /// </summary>
        private void Apply()
        {
            ApplyLocationChange();

            if (SwitchToThisLocation)
            {
                AppsCache.ChangeDefaultLocationName(ToolbarApp.AppKey, LocationName);
            }
        }

        private bool IsNameLengthAcceptable()
        {
            return (LocationName ?? string.Empty).Length <= MaximumAllowedLocationName;
        }
    }
}
