/*
 * Holds the state of a date entry control (the selected date with its typed text, the date limits,
 * holidays, special dates and the visible range) and reports validation errors for it through a
 * per-property error indexer. Each change to SelectedDate re-checks whether the text is either a
 * parsed date, empty, or a tenor accepted by the ITenorValidator passed to Initialize. Changes to
 * the validator's context re-run the same check and also re-raise the SelectedDate change, so
 * bound views query the indexer again. An external invalid flag, set through SetInvalid and
 * ClearInvalid, overrides every error message while it is on.
 */
namespace BrariVan.Controls.DateBox
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Windows;

    using Common;
    using Scaffolding;

    using Properties;

    public class DateBoxViewModel : NotificationModel, IDateBoxViewModel
    {
        /// <summary>
        /// Used both as the name raised for SelectedDate changes and as the key of its entry in the
        /// error dictionary, so both stay in step.
        /// </summary>
        private static readonly string DateValuePropertyName = ExpressionExtensions.GetParameterName((DateBoxViewModel vm) => vm.SelectedDate);

        /// <summary>
        /// Error text per property name; a null value and a missing key both mean no error.
        /// </summary>
        private readonly Dictionary<string, string> _propertyErrors = new Dictionary<string, string>();
        /// <summary>
        /// Shared by the SelectedDate subscription and RaiseError: while suspended, SelectedDate
        /// change notices do not reach the validation subscription.
        /// </summary>
        private readonly SuspendController _dateValuePropertySuspender = new SuspendController();

        public DateBoxViewModel()
        {
            // The suspender keeps the validation from running twice when the user edits the text field and presses 'Return'.
            Anchors.Add(PropertyChangeHelper.ObservePropertyChange(this, t => t.SelectedDate)
                .AttachSuspender(_dateValuePropertySuspender)
                .Subscribe(_ => DoDateValidation(false)));

            // Toggling the external flag only raises a notice for ExternalSetInvalid itself, so
            // this re-raises SelectedDate so that views read the indexer again.
            Anchors.Add(PropertyChangeHelper.ObservePropertyChange(this, t => t.ExternalSetInvalid)
                .Subscribe(_ => UpdateExternalError()));
        }

        #region Public Properties
        private CompositeDate _selectedDate;
        public CompositeDate SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                // Passes the stored name instead of an expression, so the notice uses exactly the
                // key the validation code reads and raises.
                UpdateProperty(
                    DateValuePropertyName,
                    ref _selectedDate,
                    value);
            }
        }

        private UtcTime? _today;
        public UtcTime? Today
        {
            get
            {
                return _today;
            }
            set
            {
                UpdateProperty(() => Today, ref _today, value);
            }
        }

        private UtcTime? _minimumDate;
        public UtcTime? MinimumDate
        {
            get
            {
                return _minimumDate;
            }
            set
            {
                UpdateProperty(() => MinimumDate, ref _minimumDate, value);
            }
        }

        private UtcTime? _maximumDate;
        public UtcTime? MaximumDate
        {
            get
            {
                return _maximumDate;
            }
            set
            {
                UpdateProperty(() => MaximumDate, ref _maximumDate, value);
            }
        }

        private UtcTime[] _holidays;
        public UtcTime[] Holidays
        {
            get
            {
                return _holidays;
            }
            set
            {
                UpdateProperty(() => Holidays, ref _holidays, value);
            }
        }

        private Dictionary<UtcTime, ResourceKey> _specialDates = new Dictionary<UtcTime, ResourceKey>();
        public Dictionary<UtcTime, ResourceKey> SpecialDates
        {
            get
            {
                return _specialDates;
            }
            set
            {
                UpdateProperty(() => SpecialDates, ref _specialDates, value);
            }
        }

        private Range<UtcTime> _visibleRange;
        public Range<UtcTime> VisibleRange
        {
            get
            {
                return _visibleRange;
            }
            set
            {
                UpdateProperty(() => VisibleRange, ref _visibleRange, value);
            }
        }
        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// Always empty: errors are reported only per property, through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        #region ExternalSetInvalid
        private bool _externalSetInvalid;
        private bool ExternalSetInvalid
        {
            get
            {
                return _externalSetInvalid;
            }
            set
            {
                UpdateProperty(() => ExternalSetInvalid, ref _externalSetInvalid, value);
            }
        }

        /// <summary>
        /// While the external flag is set, every property name gets the external message, whatever
        /// internal error is stored.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return ExternalSetInvalid
                    ? Resources.ErrorExternalDateValueIsInvalid
                    : GetPropertyError(propertyName);
            }
        }

        public void SetInvalid()
        {
            ExternalSetInvalid = true;
        }

        public void ClearInvalid()
        {
            ExternalSetInvalid = false;
        }
        #endregion

        /// <summary>
        /// Must be called once: the first guard fails if a validator is already set, and its
        /// context stream must be non-null.
        /// </summary>
        public void Initialize(ITenorValidator tenorValidator)
        {
            Guard.IsNull(_tenorValidator);
            Guard.ArgumentIsNotNull(tenorValidator, nameof(tenorValidator));
            Guard.IsNotNull(tenorValidator.ValidationContextChanged, () => $"{nameof(tenorValidator.ValidationContextChanged)} is not set.");

            _tenorValidator = tenorValidator;

            // StartWith on the outer stream covers the current context stream, and StartWith on
            // each inner stream forces an immediate check; Switch then follows only the most
            // recently assigned stream, dropping the old one when the validator replaces it.
            var subscription = PropertyChangeHelper
                .ObservePropertyChange(tenorValidator, t => t.ValidationContextChanged)
                .StartWith(Nothing.Default)
                .Select(_ => tenorValidator.ValidationContextChanged.StartWith(Unit.Default))
                .Switch()
                .Subscribe(_ => DoDateValidation(true));

            Anchors.Add(subscription);
        }

        #region Validation
        private ITenorValidator _tenorValidator;

        private bool IsValidTenorValue()
        {
            if(_tenorValidator == null)
            {
                return false;
            }

            // Without a validator, any text that is not a date counts as invalid.
            return _tenorValidator.Validate(SelectedDate.Text);
        }

        /// <summary>
        /// shouldRaise is false when called from a SelectedDate change, because that change has
        /// already notified the views.
        /// </summary>
        private void DoDateValidation(bool shouldRaise)
        {
            var dateText = SelectedDate.Text;

            // Checked in order: for text "1M" with no parsed date, the first two tests fail and
            // the tenor validator decides; empty text is valid without consulting it.
            if (SelectedDate.Date.HasValue || string.IsNullOrEmpty(dateText) || IsValidTenorValue())
            {
                ClearInternalError(shouldRaise);
            }
            else
            {
                SetInternalError(Resources.ErrorTenorNameIsNotSupported, shouldRaise);
            }
        }

        /// <summary>
        /// Writes and raises only if an error was stored, so repeated valid edits cause no extra
        /// notices.
        /// </summary>
        private void ClearInternalError(bool shouldRaise)
        {
            var internalError = GetPropertyError(DateValuePropertyName);

            if (!string.IsNullOrEmpty(internalError))
            {
                _propertyErrors[DateValuePropertyName] = null;

                if (shouldRaise)
                {
                    RaiseError();
                }
            }
        }

        /// <summary>
        /// Writes and raises only when the message differs from the stored one.
        /// </summary>
        private void SetInternalError(string errorString, bool shouldRaise)
        {
            var internalError = GetPropertyError(DateValuePropertyName);

            if (internalError != errorString)
            {
                _propertyErrors[DateValuePropertyName] = errorString;

                if (shouldRaise)
                {
                    RaiseError();
                }
            }
        }

        /// <summary>
        /// Skips raising when an internal error is stored.
        /// </summary>
        private void UpdateExternalError()
        {
            var internalError = GetPropertyError(DateValuePropertyName);

            if (string.IsNullOrEmpty(internalError))
            {
                RaiseError();
            }
        }

        /// <summary>
        /// The suspension keeps this notice from re-running validation through the SelectedDate
        /// subscription.
        /// </summary>
        private void RaiseError()
        {
            using (_dateValuePropertySuspender.Suspend())
            {
                RaisePropertyChanged(DateValuePropertyName);
            }
        }

        /// <summary>
        /// Returns null for names that have never had an error stored.
        /// </summary>
        private string GetPropertyError(string columnName)
        {
            if (_propertyErrors.TryGetValue(columnName, out var error))
            {
                return error;
            }

            return null;
        }
        #endregion
    }
}
