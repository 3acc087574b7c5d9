/*
 * Shows one checked address in the client diagnostics and keeps it in step with that address's
 * checks. The constructor copies the fixed fields, shows any result the address already has, and
 * then subscribes to its check events. A start shows Checking, a cancel shows Unknown, and a
 * completed check goes through ShowResult, which sets the result text, the details and the status.
 */
using System;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    /// <summary>
    /// One checked address: follows its checks (started, cancelled, completed) and shows the last
    /// result; the result text is the result type's description, the details the check's message.
    /// </summary>
    internal class ConnectivityAddressViewModel : ViewModelBase, IConnectivityAddressViewModel
    {
        private ConnectivityAddressStatus _status;
        private string _checkResult;
        private string _checkDetails;

        public ConnectivityAddressViewModel(IConnectivityAddress address)
        {
            Title = address.Title;
            // An address given only as a URL shows the URL as its host; with neither, the host is
            // empty.
            Host = address.Host ?? address.Url ?? string.Empty;
            // A missing port shows as empty text rather than a number.
            Port = address.Port?.ToString() ?? string.Empty;
            // An address checked before this view model was made shows that result at once instead
            // of starting as Unknown.
            if (address.LastCompletedCheckResult != null)
                ShowResult(address.LastCompletedCheckResult);
            address.CheckStarted += () => Status = ConnectivityAddressStatus.Checking;
            address.CheckCancelled += () => Status = ConnectivityAddressStatus.Unknown;
            address.CheckComplete += ShowResult;
        }

        public string Title { get; }

        public string Host { get; }

        public string Port { get; }

        public ConnectivityAddressStatus Status
        {
            get => _status;
            private set
            {
                // Assigning the same value raises no change notification.
                if (value == _status)
                    return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public string CheckResult
        {
            get => _checkResult;
            private set
            {
                if (value == _checkResult)
                    return;
                _checkResult = value;
                OnPropertyChanged();
            }
        }

        public string CheckDetails
        {
            get => _checkDetails;
            private set
            {
                if (value == _checkDetails)
                    return;
                _checkDetails = value;
                OnPropertyChanged();
            }
        }

        private void ShowResult(ConnectionResult result)
        {
            CheckResult = result.Result.GetEnumDescriptionAttributeValueSafe();
            CheckDetails = result.UserMessage;
            // Status is set last, so handlers of its change notification already read the new
            // result text and details.
            Status = result.Success ? ConnectivityAddressStatus.Success : ConnectivityAddressStatus.Fail;
        }
    }
}
