/*
 * Holds the inputs for one authentication run: scope, required authentication, the last user and
 * login type, apps to launch and several behaviour flags. Every value is set once in the
 * constructor, and GetPrimaryApp picks which app the run serves.
 */
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public class AuthSettings
    {
        public bool UseTransparentAuthentication { get; private set; }
        public BrariVan.Toolbar.Applications.Contracts.ILaunchable[] Apps { get; private set; }
        public string LastLoginName { get; private set; }
        public bool KeepLastUser { get; private set; }
        public LoginType? LastLoginType { get; private set; }
        public LoginScope LoginScope { get; private set; }
        public BrariVan.Toolbar.DataAccess.MyAppsService.RequiredAuthentication RequiredAuthentication { get; private set; }
        public bool HadWebSsoLessApplicationsLastTime { get; }
        public bool InitiatedByUser { get; }
        public string SecondaryMsaLoginId { get; }
        public bool ComplementSaml { get; }
        /// <summary>
        /// True for any non-empty id; the default empty string and null both leave the secondary
        /// MSA login off.
        /// </summary>
        public bool UseSecondaryMsaLogin => !string.IsNullOrEmpty(SecondaryMsaLoginId);

        public AuthSettings(LoginScope loginScope, RequiredAuthentication requiredAuthentication,
            string lastLoginName, bool keepLastUser, LoginType? lastLoginType,
            bool useTransparentAuthentication = false, ILaunchable[] apps = null, bool hadWebSsoLessApplicationsLastTime = false, bool initiatedByUser = false, string secondaryMsaLoginId = "", bool complementSaml = false)
        {
            UseTransparentAuthentication = useTransparentAuthentication;
            HadWebSsoLessApplicationsLastTime = hadWebSsoLessApplicationsLastTime;
            // A null apps argument becomes an empty array, so GetPrimaryApp and other readers can
            // enumerate Apps without a null check.
            Apps = apps ?? new ILaunchable[0];
            LastLoginName = lastLoginName;
            KeepLastUser = keepLastUser;
            LastLoginType = lastLoginType;
            LoginScope = loginScope;
            RequiredAuthentication = requiredAuthentication;
            InitiatedByUser = initiatedByUser;
            SecondaryMsaLoginId = secondaryMsaLoginId;
            ComplementSaml = complementSaml;
        }

        /// <summary>
        /// Prefers the first app whose RequiredAuthentication equals this object's, otherwise takes
        /// the first app in the array, and returns null when Apps is empty.
        /// </summary>
        public ILaunchable GetPrimaryApp()
        {
            return Apps.FirstOrDefault(x => x.RequiredAuthentication == RequiredAuthentication) ?? Apps.FirstOrDefault();
        }
    }
}
