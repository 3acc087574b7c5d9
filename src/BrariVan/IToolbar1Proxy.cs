using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;

namespace BrariVan
{
    /// <summary>
    /// Represents a communication proxy to the 'BrariVan.Toolbar.1' application.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IToolbar1Proxy {
        /// <summary>
        /// Gets the identifier of the application instance this proxy represents.
        /// </summary>
        int InstanceId { get; }
        
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LaunchApplication.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLaunchApplication1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LaunchApplication.2'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLaunchApplication2();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.3' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.3' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.3' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LaunchApplication.3'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLaunchApplication3();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LaunchApplication.4'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLaunchApplication4();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetApplicationState.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<GetApplicationStateResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetApplicationState.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<GetApplicationStateResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetApplicationState.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="RunApplicationParamsMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<GetApplicationStateResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.GetApplicationState.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeGetApplicationState1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.IsApplicationRunning.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="IsApplicationRunningRequestMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<IsApplicationRunningResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.IsApplicationRunning.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="IsApplicationRunningRequestMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<IsApplicationRunningResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.IsApplicationRunning.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="IsApplicationRunningRequestMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<IsApplicationRunningResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.IsApplicationRunning.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeIsApplicationRunning1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetAvailableApplications.1' command exposed by the application.
        /// </summary>
        /// <returns>A <see cref="Task<GetAvailableApplicationsResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetAvailableApplications.1' command exposed by the application.
        /// </summary>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<GetAvailableApplicationsResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetAvailableApplications.1' command exposed by the application.
        /// </summary>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<GetAvailableApplicationsResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.GetAvailableApplications.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeGetAvailableApplications1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetIntentsMetadata.1' command exposed by the application.
        /// </summary>
        /// <returns>A <see cref="Task<GetIntentsMetadataResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetIntentsMetadata.1' command exposed by the application.
        /// </summary>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<GetIntentsMetadataResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.GetIntentsMetadata.1' command exposed by the application.
        /// </summary>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<GetIntentsMetadataResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.GetIntentsMetadata.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeGetIntentsMetadata1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.BookMisEvent.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="MisEventMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.BookMisEvent.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="MisEventMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.BookMisEvent.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="MisEventMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.BookMisEvent.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeBookMisEvent1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.TrySendMultiMachineMessage.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Synapse.MultiMachineMessageMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<BoolMessage1>"/> that represents the result of the operation.</returns>
        Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.TrySendMultiMachineMessage.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Synapse.MultiMachineMessageMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<BoolMessage1>"/> that represents the result of the operation.</returns>
        Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.TrySendMultiMachineMessage.2' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Synapse.MultiMachineMessageMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<BoolMessage1>"/> that represents the result of the operation.</returns>
        Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.TrySendMultiMachineMessage.2'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeTrySendMultiMachineMessage2();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.SaveToPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="SavePreferencesRequestMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.SaveToPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="SavePreferencesRequestMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.SaveToPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="SavePreferencesRequestMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<VoidMessage1>"/> that represents the result of the operation.</returns>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.SaveToPreferences.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeSaveToPreferences1();
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LoadFromPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="LoadPreferencesRequestMessage1"/> to send.</param>
        /// <returns>A <see cref="Task<LoadPreferencesResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LoadFromPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="LoadPreferencesRequestMessage1"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<LoadPreferencesResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LoadFromPreferences.1' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="LoadPreferencesRequestMessage1"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<LoadPreferencesResponseMessage1>"/> that represents the result of the operation.</returns>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LoadFromPreferences.1'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLoadFromPreferences1();
    }
}
