/*
 * Holds a single invalid flag and surfaces it to WPF validation. CreateBinding returns a one-way
 * binding to IsInvalid with data-error validation turned on. When the flag is true, the
 * IDataErrorInfo indexer returns Resources.InvalidState and the bound target enters the error
 * state. When it is false, the indexer returns null and the error clears.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using BrariVan.Controls.Properties;
using static BrariVan.Common.ExpressionExtensions;

namespace BrariVan.Controls
{
    [DebuggerDisplay("IsInvalid = {IsInvalid}")]
    internal sealed class ControlInternalState : Common.NotificationModel, IDataErrorInfo
    {
        /// <summary>
        /// Shared by the binding path and the indexer comparison, so both use the same name for
        /// IsInvalid.
        /// </summary>
        internal static readonly string IsInvalidPropertyName = GetParameterName((ControlInternalState o) => o.IsInvalid);
        private bool _isInvalid;
        
        public bool IsInvalid
        {
            get => _isInvalid;
            set
            {
                // Returning early on an unchanged value avoids raising a PropertyChanged that
                // would make the binding re-read and re-validate for nothing.
                if(_isInvalid == value)
                {
                    return;
                }
                _isInvalid = value;
                RaisePropertyChanged(() => IsInvalid);
            }
        }

        #region Implementation of IDataErrorInfo

        string IDataErrorInfo.Error => null;

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if(columnName == IsInvalidPropertyName)
                {
                    return !_isInvalid ? null : Resources.InvalidState;
                }

                return null;
            }
        }

        #endregion

        public static Binding CreateBinding(ControlInternalState state)
        {
            return new Binding
            {
                Source = state,
                Path = new PropertyPath(IsInvalidPropertyName),
                Mode = BindingMode.OneWay,
                ValidatesOnDataErrors = true,
                NotifyOnSourceUpdated = true,
                NotifyOnValidationError = true
            };
        }
    }
}
