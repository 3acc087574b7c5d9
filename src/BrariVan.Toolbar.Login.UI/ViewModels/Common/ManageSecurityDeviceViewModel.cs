/*
 * Exposes the links for managing a security device and a command that opens whichever link the
 * view passes as its parameter in the default browser. Three links come from the environment's
 * CIDP operations config, which a public feature flag selects each time a property is read. The
 * two order links are a fixed address. LinkCommand goes to OpenLink and then to
 * OpenInSystemBrowser: a parameter that is not a Uri is ignored, a scheme other than http or https
 * is only logged, and a failure to start the browser is logged instead of thrown.
 */
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    /// <summary>
    /// Holds the links for ordering, registering and resetting security devices. The same instance
    /// is shared by the username, Digipass and Norteno screens through the factory.
    /// </summary>
    public class ManageSecurityDeviceViewModel : ViewModelBase, IManageSecurityDeviceViewModel
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageSecurityDeviceViewModel));

        /// <summary>
        /// The flag is read again on every access, with a default of false; when it is true the
        /// WebSSO device-management variant of the config supplies the links.
        /// </summary>
        private ICidpOperationsConfig CidpOperationsConfig => _publicFeatureFlagManager.GetFlagValue("toolbar.cidp_login.websso_device_management", false) ? _toolbarContext.Location.Environment.CidpOperationsConfig_WebSsoDeviceManagement : _toolbarContext.Location.Environment.CidpOperationsConfig;

        /// <summary>
        /// OrderNortenoUri and OrderNewNortenoUri return the same address, and each read builds a
        /// new Uri object.
        /// </summary>
        public System.Uri OrderNortenoUri => (new System.Uri("https://devicestore.example/order/"));

        public System.Uri RegisterSecurityDeviceUri => CidpOperationsConfig.RegisterSecurityDeviceUri;

        public System.Uri OrderNewNortenoUri => (new System.Uri("https://devicestore.example/order/"));

        public System.Uri ResetNortenoUri => CidpOperationsConfig.ResetNortenoUri;

        public System.Uri RegisterAdditionalNortenoUri => CidpOperationsConfig.RegisterAdditionalNortenoUri;

        public ICommand LinkCommand { get; }

        public ManageSecurityDeviceViewModel(IToolbarContext toolbarContext, IPublicFeatureFlagManager publicFeatureFlagManager)
        {
            _toolbarContext = toolbarContext;
            _publicFeatureFlagManager = publicFeatureFlagManager;

            // The parameter is typed as object so the view can bind any of the link properties to
            // it; OpenLink does the filtering.
            LinkCommand = new ActionCommand<object>(OpenLink);
        }

        private void OpenLink(object arg)
        {
            // A null parameter, or one of another type such as a string, returns without any
            // logging.
            if (!(arg is System.Uri uri))
            {
                return;
            }
            OpenInSystemBrowser(uri);
        }

        private void OpenInSystemBrowser(System.Uri uri)
        {
            switch (uri.Scheme)
            {
                case "http":
                case "https":
                    {
                        try
                        {
                            Log.Error("Opening url " + uri.AbsoluteUri + " in system browser");
                            Process.Start(uri.AbsoluteUri);
                        }
                        catch (System.Exception ex)
                        {
                            // The exception is logged and swallowed so that a failed click does
                            // not propagate out of the command.
                            Log.Error("Exception during attempt to open url " + uri.AbsoluteUri + " in system browser" , ex );
                        }

                        break;
                    }

                default:
                    Log.Info($"Unexpected url scheme in the link {uri}. OpenInSystemBrowser supports only http and https schemes");
                    break;
            }
        }
    }
}
