/*
 * Represents the outcome of an auto-update check: either a success carrying the server's details,
 * or one of three shared failure instances with null details.
 */
using BrariVan.Toolbar.DataAccess.AutoUpdateService;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
    /// <summary>
    /// Either holds server details or marks a failure kind. The failure instances are shared
    /// singletons with null details.
    /// </summary>
    internal sealed class AutoUpdateResult : IAutoUpdateResult
    {
        /// <summary>
        /// Failure results hold no per-call data, so each failure kind has one shared instance.
        /// </summary>
        public static readonly AutoUpdateResult Timeout = new AutoUpdateResult(AutoUpdateResultType.Timeout);
        public static readonly AutoUpdateResult ProxyError = new AutoUpdateResult(AutoUpdateResultType.ProxyError);
        public static readonly AutoUpdateResult OtherError = new AutoUpdateResult(AutoUpdateResultType.OtherError);

        /// <summary>
        /// The details are not checked, so a null argument still gives a Success result.
        /// </summary>
        public AutoUpdateResult(IToolbarAutoUpdateDetailsDto autoUpdateDetails)
        {
            AutoUpdateDetails = autoUpdateDetails;
            ResultType = AutoUpdateResultType.Success;
        }

        /// <summary>
        /// Private, so the three static instances are the only failure results.
        /// </summary>
        private AutoUpdateResult(AutoUpdateResultType resultType)
        {
            ResultType = resultType;
        }

        public IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; }

        public AutoUpdateResultType ResultType { get; }
    }
}
