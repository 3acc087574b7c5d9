/*
 * Backs the dialog that renames a secondary login: it keeps an editable, trimmed copy of the
 * item's name and reports validation through the string indexer and Error. Apply is enabled only
 * for a non-empty name that is either unchanged or not found in the secondary login cache. Apply
 * queues a usage analytics event, asks the cache to rename the item, then closes the dialog with
 * true; Cancel closes it with false. The factory holds the shared cache and analytics client and
 * builds a fresh view model for each item passed to it.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    [ManualRegistration]
    sealed class EditLoginItemDialogViewModel : DialogViewModelBase, IEditLoginItemDialogViewModel
    {
        /// <summary>
        /// The Name property's name, taken from the interface expression, so the string raised by
        /// the setter and the key checked by the indexer are always the same.
        /// </summary>
        static readonly String NameProperty = PropertySupport.GetParameterName<IEditLoginItemDialogViewModel, String>
            (x => x.Name);

        readonly ISecondaryLoginCache _secondaryLoginCache;
        readonly ILoginItem _loginItem;
        readonly ICommand _cancelCommand;
        readonly ActionCommand _applyCommand;
        readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        String _name;

        public EditLoginItemDialogViewModel(ISecondaryLoginCache secondaryLoginCache, ILoginItem loginItem, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _secondaryLoginCache = secondaryLoginCache;
            _loginItem = loginItem;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;

            // Both commands are built before Name is assigned below, because the setter calls
            // RaiseCanExecuteChanged on _applyCommand and would fail on a null field.
            _applyCommand = new ActionCommand(() =>
            {
                Apply();
                Close(true);
            }, CanApply);

            _cancelCommand = new ActionCommand(() => Close(false));

            Name = _loginItem.Name;
        }

        public override String Title => "Edit Secondary Login";

        public String Name
        {
            get => _name;

            set
            {
                // The comparison runs before normalization, so a raw value differing only in
                // surrounding spaces still re-stores the same normalized name and raises the
                // notifications again.
                if (value == _name) return;
                // Names are stored trimmed with their case kept; null becomes empty, which CanApply
                // rejects. Example: "  Alice " is kept as "Alice".
                _name = (value ?? "").Trim();
                // Raises change for "Item", Error and Name so bound validation text re-reads the
                // uniqueness check, then refreshes whether Apply is enabled for the new value.
                OnPropertyChanged("Item");
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(NameProperty);
                _applyCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand CancelCommand => _cancelCommand;

        public ICommand ApplyCommand => _applyCommand;

        public String this[String propertyName]
        {
            get
            {
                // Only the Name key is validated, and only for uniqueness; an empty name is
                // blocked by CanApply, not reported here.
                if (propertyName == NameProperty && !IsNameUnique())
                    return "Username must be unique";

                // Attention! it returns valid null otherwise exception appeared in bindings: data tempate etc
                return null;
            }
        }

        public String Error => this[NameProperty];

        private Boolean CanApply() => !String.IsNullOrEmpty(Name) && IsNameUnique();

        private void Apply()
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(
                GenericFeatureEvents.FeatureUsageEvent.Create(GenericFeatureEvents.FeatureCategories.SecondaryLogins, "Edit", "Secondary Login"));

            _secondaryLoginCache.ModifySecondaryLogin(_loginItem, Name);
        }

        private Boolean IsNameUnique()
        {
            // Keeping the item's own name counts as unique without relying on the cache lookup;
            // the comparison is exact, so a case-only change such as "Alice" to "alice" goes
            // through the lookup instead.
            Boolean isUsernameUnchanged = _loginItem.Name == Name;
            Boolean isUsernameUnused = _secondaryLoginCache.Find(Name) == null;
            return isUsernameUnchanged || isUsernameUnused;
        }
    }

    sealed class EditLoginItemDialogViewModelFactory : IEditLoginItemDialogViewModelFactory
    {
        readonly ISecondaryLoginCache _secondaryLoginCache;
        readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public EditLoginItemDialogViewModelFactory(ISecondaryLoginCache secondaryLoginCache, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _secondaryLoginCache = secondaryLoginCache;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        /// <summary>
        /// No caching here: each call builds a new view model, so every dialog starts from the
        /// item's current name.
        /// </summary>
        public IEditLoginItemDialogViewModel Create(ILoginItem loginItem) => new EditLoginItemDialogViewModel
            (_secondaryLoginCache, loginItem, _autopushAnalyticServiceClient);
    }
}
