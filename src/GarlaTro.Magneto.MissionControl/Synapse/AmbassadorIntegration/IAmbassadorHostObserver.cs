/*
 * Receives calls from ambassadors over the Synapse client, each identified by an application
 * instance reference rather than a plain id: connecting, opening and closing components and
 * windows, save-and-close, and querying and launching related applications. It also exposes an
 * observable stream of layout load progress notifications for entry point instances.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;

namespace GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration
{
	internal interface IAmbassadorHostObserver
	{
        /// <summary>
        /// The instance id arrives wrapped in a container type, separate from the caller's
        /// reference.
        /// </summary>
        Task OnConnect(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, BrariVan.Common.Container<string> applicationInstanceId);

        Task OnOpenComponent(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, IAmbassadorComponentDescriptor descriptor);
		/// <summary>
		/// Unlike opening or closing a component, opening a window reports a boolean result back to
		/// the ambassador.
		/// </summary>
		Task<bool> OnOpenWindowComponent(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, IAmbassadorWindowComponentDescriptor descriptor);
		Task OnCloseComponent(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, UiKey viewKey);
		Task OnSaveAndClose(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference);

		Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, IAmbassadorComponentDescriptor ambassadorComponentDescriptor);
		Task OnLaunchRelatedApplication(BrariVan.Synapse.Client.ApplicationInstanceReference ambassadorReference, string applicationIdentifier);
		IObservable<BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>> GetEntryPointLayoutLoadProgressNotifications();
	}
}
