using System;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Contains a strongly typed abstraction, which notifes back to ambassador clients with
	/// 	client spefic observer, restricted to process boundaries defined by Windows Security Identifiers. 
	/// 	See prerequisite implementation: <see cref="WellKnownAmbassadorPrerequisites.AmbassadorObserver"/>.
	/// </summary>
	public interface IAmbassadorObserver
	{
		/// <summary>
		/// 	Triggered whenever a component is opened successfully, by an 
		/// 	ambassador instance.
		/// </summary>
		/// <param name="descriptor">
		/// 	The component that was opened.
		/// </param>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task OnOpenComponentAsync(IAmbassadorComponentDescriptor descriptor);

		/// <summary>
		///     Triggered whenever a component is opened which is not of type <see cref="AmbassadorComponentLayout"/>
		/// </summary>
		/// <param name="descriptor">The component that was opened.</param>
		/// <returns><see cref="bool"/></returns>
		Task<bool> OnOpenWindowComponentAsync(IAmbassadorWindowComponentDescriptor descriptor);

		/// <summary>
		/// 	Triggered whenever a component closed, by an 
		/// 	ambassador instance.
		/// </summary>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task OnCloseComponentAsync(UiKey componentKey);

		/// <summary>
		/// 	Called when an OnSaveAndClose event is raised by the containing 
		/// 	framework to allow ambassadors to preform save operations before
		/// 	they are closed.
		/// </summary>
		/// <param name="entryPointInstanceIdContext">
		/// 	Contains the array of instance id of opened controls, which triggered this notification.
		/// 	(Used by Magneto implementations), this array contains a single element of instance id of 
		/// 	Magneto's Home View in Magneto.Shell.
		/// </param>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task OnSaveAndClose(UiKey[] entryPointInstanceIdContext);

		/// <summary>
		/// 	Allows ambassador applications to return related applications spefici to the
		/// 	current open ambassador component descriptor.
		/// </summary>
		/// <param name="descriptor">
		/// 	An object containing metadata about the current ambassador component opened.
		/// </param>
		/// <returns>
		/// 	A list containing explict launch entry.
		/// </returns>
		Task<ComponentRelatedApplicationGroupDescriptor[]> OnGetRelatedApplications(
			IAmbassadorComponentDescriptor descriptor);

		/// <summary>
		/// 	Called when a related application determined by <see cref="OnGetRelatedApplications"/> is to
		/// 	be launched.
		/// 
		/// 	This will trip the observer to launch an entry point belonging to a different ambassador based
		/// 	on the action descriptor, the observer determines the entry point descriptor from 
		/// 	<see cref="OnGetRelatedApplications"/> metadata.
		/// </summary>
		/// <param name="applicationIdentifier">
		/// 	Optional application identifer, could be null.
		/// </param>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task OnRelatedApplicationLaunch(string applicationIdentifier);

		/// <summary>
		/// 	Permission for subscribing to progress notifications, when calling <see cref="IAmbassadorController.OpenViewFromEntryPointAsync"/>
		/// 	functions.
		/// 	See Prerequisite: <see cref="WellKnownAmbassadorPrerequisites.AmbassadorObserver"/>
		/// </summary>
		IObservable<BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>>
			OnGetEntryPointProgressNotifications();
	}
}
