/*
 * Builds the steps of the one-time-code help flow and gives them one shared OpenContacts callback.
 * CreateHelpVm wraps the first step in the help view model. The device-or-new-phone and department
 * steps receive the factory itself, and the public Create methods take the step to return to, so
 * each step can be linked back to the one before. OpenContacts records an analytic event and then
 * opens contact details off the UI thread. The factory keeps no per-flow state apart from its
 * injected services.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    /// <summary>
    /// Builds the help flow: device or new phone, then department, then contact support.
    /// </summary>
    [ManualRegistration]
    internal class NortenoHelpFactory : INortenoHelpFactory
    {
        private readonly IPublicAutopushAnalyticServiceClient _publicAutopushAnalyticServiceClient;
        /// <summary>
        /// Invoked on every OpenContacts call, so a support service is requested per click instead
        /// of being kept.
        /// </summary>
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly IDefaultBrowserService _defaultBrowserService;

        public NortenoHelpFactory(IPublicAutopushAnalyticServiceClient publicAutopushAnalyticServiceClient, Func<ISupportService> supportServiceFactory, IDefaultBrowserService defaultBrowserService)
        
        {
            _publicAutopushAnalyticServiceClient = publicAutopushAnalyticServiceClient;
            _supportServiceFactory = supportServiceFactory;
            _defaultBrowserService = defaultBrowserService;
        }
        public INortenoHelpViewModel CreateHelpVm(ICommand goBackCommand, ICommand registerSecurityDeviceCommand, ICloseRequestHandlerHolder closeRequestHandler)
        {
            // The flow always starts at the register-device-or-new-phone step.
            return new NortenoHelpViewModel(
                CreateRegisterDeviceOfNewPhoneStep(goBackCommand, registerSecurityDeviceCommand, closeRequestHandler));
        }

        /// <summary>
        /// The previous step and the close handler are passed through unchanged, so Back returns to
        /// the caller's step.
        /// </summary>
        public INortenoHelpStep CreateSelectDepartmentStep(INortenoHelpStep previousStep, ICloseRequestHandlerHolder closeRequestHandler)
        {
            return new SelectDepartmentStep(
                previousStep,
                OpenContacts,
                this,
                closeRequestHandler);
        }

        public INortenoHelpStep CreateContactSupportStep(IRealDepartment realDepartment,INortenoHelpStep previousStep, ICloseRequestHandlerHolder closeRequestHandler)
        {
            // This step gets no factory reference, so it is the last step this factory links.
            return new ContactSupportStep(realDepartment, OpenContacts, _defaultBrowserService, previousStep, closeRequestHandler);
        }

        private INortenoHelpStep CreateRegisterDeviceOfNewPhoneStep(ICommand goBackCommand, ICommand registerSecurityDeviceCommand, ICloseRequestHandlerHolder closeRequestHandler)
        {
            return new RegisterDeviceOrNewPhoneStep(
                goBackCommand,
                registerSecurityDeviceCommand,
                this,
                closeRequestHandler);
        }
        
        /// <summary>
        /// Records the click as an analytic event, then opens the contacts on the thread pool so
        /// the UI thread is not blocked.
        /// </summary>
        private void OpenContacts()
        {
            // The login type is fixed to NorteNo here rather than read from settings.
            _publicAutopushAnalyticServiceClient.EnqueuePublicEventPublish(
                FeatureUsageEvent.Create(
                    FeatureCategories.Authentication,
                    "Open Link",
                    "Open Contacts",
                    EnumConversionExtensions.ToWireFormat(LoginType.NorteNo)));
            // The event is enqueued before the open is started, so the click is recorded whether
            // or not opening succeeds.
            TaskHelper.RunOnThreadPool(() => _supportServiceFactory().OpenContactDetailsAsync());
        }
    }
}
