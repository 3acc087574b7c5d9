/*
 * Turns a login step object into the view model that displays it. The constructor stores the
 * shared services and fills a dictionary keyed by concrete step type with lambdas. Each lambda
 * casts the step and builds a view model with only the services that screen takes. Get looks up
 * the step's runtime type and invokes the matching lambda, so every call returns a new view model
 * while the services, including the one security-device view model, are the same instances for all
 * of them.
 */
using Autofac;
using BrariVan.Common;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.Core.Steps.Digipass;
using BrariVan.Toolbar.Login.Core.Steps.Norteno;
using BrariVan.Toolbar.Login.Core.Steps.Password;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using BrariVan.Toolbar.Login.UI.ViewModels.Norteno;
using BrariVan.Toolbar.Login.UI.ViewModels.Digipass;
using BrariVan.Toolbar.Login.UI.ViewModels.Password;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Toolbar.Login.UI.ViewModels
{
    /// <summary>
    /// Factory that can create step view models for a specific step object.
    /// </summary>
    /// <remarks>
    /// This doesn't use the Autofac delegate factory feature because those are used
    /// to instantiate IoC containers from a different IoC container (with a hierarchy relationship), but we want
    /// to register different singleton/transient instances per container hierarchy 'level', so we can't use those.
    /// 
    /// See https://autofaccn.readthedocs.io/en/latest/advanced/delegate-factories.html for more details about
    /// Autofac delegate factories.
    /// </remarks>
    public class StepViewModelFactory : IStepViewModelFactory
    {
        /// <summary>
        /// The map is filled per instance by the constructor, so each lambda captures the
        /// dependencies of the factory that owns it.
        /// </summary>
        private readonly Dictionary<Type, Func<IStep, IStepViewModel>> _map = new Dictionary<Type, Func<IStep, IStepViewModel>>();

        /// <summary>
        /// Each view model takes only some of these; the lambdas read them from the fields when Get
        /// runs, not when the map is filled.
        /// </summary>
        private readonly IAutomationCredentialsProvider _automationCredentialsProvider;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarUIFeedbackService _toolbarUIFeedbackService;
        private readonly IManageSecurityDeviceViewModel _manageSecurityDeviceViewModel;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;

        public StepViewModelFactory(
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarContext toolbarContext,
            ICommandLineArguments commandLineArguments,
            IToolbarUIFeedbackService toolbarUIFeedbackService,
            IManageSecurityDeviceViewModel manageSecurityDeviceViewModel,
            IPublicFeatureFlagManager publicFeatureFlagManager)
        {
            _automationCredentialsProvider = automationCredentialsProvider;
            _toolbarContext = toolbarContext;
            _commandLineArguments = commandLineArguments;
            _toolbarUIFeedbackService = toolbarUIFeedbackService;
            _manageSecurityDeviceViewModel = manageSecurityDeviceViewModel;
            _publicFeatureFlagManager = publicFeatureFlagManager;

            // Entries are set through the indexer, so a repeated key would overwrite the earlier
            // lambda instead of throwing. The cast inside cannot fail, because Get picks a lambda
            // only for a step whose runtime type is exactly its key.
            _map[typeof(Core.Steps.AzureMfa.AzureMfaStep)] = new Func<IStep, IStepViewModel>(step =>
                new AzureMfa.AzureMfaStepViewModel((Core.Steps.AzureMfa.AzureMfaStep)step, _toolbarContext, _commandLineArguments, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.AuthenticatedStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.AuthenticatedStepViewModel((Core.Steps.Common.AuthenticatedStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.ChangePasswordStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.ChangePasswordStepViewModel((Core.Steps.Common.ChangePasswordStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.InitializingStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.InitializingStepViewModel((Core.Steps.Common.InitializingStep)step, _toolbarContext, _toolbarUIFeedbackService));

            // Only the login-type selection, username and password view models receive the
            // automation credentials provider.
            _map[typeof(Core.Steps.Common.SelectLoginTypeStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.SelectLoginTypeStepViewModel((Core.Steps.Common.SelectLoginTypeStep)step, _toolbarContext, _automationCredentialsProvider, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.SelectLoginTypeIfNotSetStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.SelectLoginTypeIfNotSetStepViewModel((Core.Steps.Common.SelectLoginTypeIfNotSetStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.SetSecurityQuestionsStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.SetSecurityQuestionsStepViewModel((Core.Steps.Common.SetSecurityQuestionsStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(Core.Steps.Common.TerminalStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.TerminalStepViewModel((Core.Steps.Common.TerminalStep)step, _toolbarContext, _toolbarUIFeedbackService));

            // The username, Norteno and Digipass view models all receive the same
            // IManageSecurityDeviceViewModel instance held by this factory.
            _map[typeof(Core.Steps.Common.PromptUsernameStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.PromptUsernameStepViewModel((Core.Steps.Common.PromptUsernameStep)step, _toolbarContext, _automationCredentialsProvider, _toolbarUIFeedbackService, _manageSecurityDeviceViewModel));

            _map[typeof(Core.Steps.Common.PromptUsernameIfNotSetStep)] = new Func<IStep, IStepViewModel>(step =>
                new Common.PromptUsernameIfNotSetStepViewModel((Core.Steps.Common.PromptUsernameIfNotSetStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(NortenoActivationStep)] = new Func<IStep, IStepViewModel>(step =>
                new Norteno.NortenoActivationStepViewModel((NortenoActivationStep)step, _toolbarContext, _toolbarUIFeedbackService));

            // The argument order differs from the Azure MFA and transparent-authentication
            // entries: this constructor takes the feedback service before the command-line
            // arguments.
            _map[typeof(NortenoStep)] = new Func<IStep, IStepViewModel>(step =>
                new Norteno.NortenoStepViewModel((NortenoStep)step, _toolbarContext, _toolbarUIFeedbackService, _commandLineArguments, _manageSecurityDeviceViewModel));

            _map[typeof(DigipassActivationStep)] = new Func<IStep, IStepViewModel>(step =>
                new Digipass.DigipassActivationStepViewModel((DigipassActivationStep)step, _toolbarContext, _toolbarUIFeedbackService));

            _map[typeof(DigipassStep)] = new Func<IStep, IStepViewModel>(step =>
                new Digipass.DigipassStepViewModel((DigipassStep)step, _toolbarContext, _toolbarUIFeedbackService, _manageSecurityDeviceViewModel));

            // Only the password view model gets the feature flag manager, which it uses to choose
            // the reset-password link.
            _map[typeof(PasswordPromptStep)] = new Func<IStep, IStepViewModel>(step =>
                new Password.PasswordPromptStepViewModel((PasswordPromptStep)step, _toolbarContext, _automationCredentialsProvider, _toolbarUIFeedbackService, _publicFeatureFlagManager));

            // The Azure MFA, Norteno and transparent-authentication view models are the only ones
            // given the command-line arguments.
            _map[typeof(TransparentAuthenticationStep)] = new Func<IStep, IStepViewModel>(step =>
                new TransparentAuthenticationStepViewModel((TransparentAuthenticationStep)step, _toolbarContext, _commandLineArguments, _toolbarUIFeedbackService));
        }

        public IStepViewModel Get(IStep step)
        {
            // The step is checked with ArgumentIsNotNull before its runtime type is read.
            step.ArgumentIsNotNull("step");

            // The lookup uses the exact type, so a class derived from a registered step, such as a
            // subclass of DigipassStep, finds no entry and leads to the exception.
            if (!_map.TryGetValue(step.GetType(), out var factory))
            {
                throw new NotSupportedException($"Attempted to create a view model for step type '{step.GetType().FullName}' but a view model type is not defined for this step type.");
            }

            // Nothing is cached, and each call builds a new view model.
            return factory(step);
        }
    }
}
