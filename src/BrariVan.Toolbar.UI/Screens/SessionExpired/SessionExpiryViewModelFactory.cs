/*
 * Builds session-expiry view models, passing each one the running-application repository, the
 * expiry state and a masked form of the current user id.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    internal sealed class SessionExpiryViewModelFactory : ISessionExpiryViewModelFactory
    {
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly ISessionExpiryState _sessionExpiryState;
        private readonly IToolbarContext _context;

        public SessionExpiryViewModelFactory(IRunningApplicationRepository runningApplicationRepository, ISessionExpiryState sessionExpiryState, IToolbarContext context)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _sessionExpiryState = sessionExpiryState;
            _context = context;
        }

        /// <summary>
        /// Lowercases the user name before masking, so the masked id does not depend on the name's
        /// casing; a null UserNameAfterFirstAuthentication would throw here.
        /// </summary>
        private string GetMaskedUserId()
        {
            return WebssoIdMasker.MaskWebSsoId(_context.UserNameAfterFirstAuthentication.ToLower());
        }

        /// <summary>
        /// Every call returns a new view model and reads the user name again.
        /// </summary>
        public ISessionExpiryViewModel Create()
        {
            return new SessionExpiryViewModel(_runningApplicationRepository, _sessionExpiryState, GetMaskedUserId());
        }
    }
}
