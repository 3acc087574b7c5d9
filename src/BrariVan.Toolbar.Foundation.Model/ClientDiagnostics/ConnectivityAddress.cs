/*
 * Represents one endpoint to test, a host with an optional port, and runs its check through the
 * injected ICheckConnectivityService. CheckConnectivity raises CheckStarted, hooks CheckCancelled
 * to the token, awaits the service on the thread pool, stores the result in
 * LastCompletedCheckResult and raises CheckComplete only if the token was not cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    class ConnectivityAddress : IConnectivityAddress
    {
        private readonly string _title;
        private readonly int? _port;
        private readonly string _host;
        private readonly CheckConnectivityMethod _checkConnectivityMethod;
        private readonly ICheckConnectivityService _checkConnectivityService;

        public ConnectivityAddress(string title, string host, int? port, CheckConnectivityMethod checkConnectivityMethod, ICheckConnectivityService checkConnectivityService)
        {
            _title = title;
            _host = host;
            _port = port;
            _checkConnectivityMethod = checkConnectivityMethod;
            _checkConnectivityService = checkConnectivityService;
        }

        public string Title
        {
            get { return _title; }
        }

        public string Host
        {
            get { return _host; }
        }

        public int? Port
        {
            get { return _port; }
        }

        /// <summary>
        /// Get or sets last completed check result. 
        /// </summary>
        public ConnectionResult LastCompletedCheckResult
        {
            // Written only inside CheckConnectivity once the service call returns, so it holds its
            // default value until a first check finishes.
            get; private set;
        }

        public string Url
        {
            get
            {
                // Example: host "server" with port 8080 gives "server:8080"; with no port the host
                // is returned unchanged.
                if (_port.HasValue)
                {
                    return _host + ":" + _port.ToString();
                }

                return _host;
            }
        }

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action CheckStarted = () => { };

        public event Action CheckCancelled = () => { };

        public event Action<ConnectionResult> CheckComplete = (result) => { };

        /// <summary>
        /// Check connection
        /// </summary>
        /// <returns>task with check result as result</returns>
        public async Task<ConnectionResult> CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
        {
            // Raised synchronously, before any await, so listeners see the start even if the check
            // is cancelled at once.
            CheckStarted();
            
            // If the token is already cancelled, Register runs the callback immediately, so
            // CheckCancelled fires before the check starts.
            cancellationToken.Register(() =>
            {
                CheckCancelled();
            });
            var checkResult = await TaskHelper.ScheduleOnThreadPool(
               async () =>
               {
                   var result = await _checkConnectivityService.CheckConnectivitySafe(Url, proxySettings, _checkConnectivityMethod, cancellationToken);
                   return LastCompletedCheckResult = result;
               }, cancellationToken); 
            

            // A cancelled check still returns its result to the caller but raises no
            // CheckComplete.
            if (!cancellationToken.IsCancellationRequested)
            {
                CheckComplete(checkResult);
            }

            return checkResult;
        }
    }
}
