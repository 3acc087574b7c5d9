using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Control an ambassador instance.
	/// 	This is the previous <see cref="IAmbassadorApplicationController"/> interface, that was concerned 
	/// 	with the ownership of ambassador process.
	/// </summary>
	public interface IAmbassadorController
	{
		/// <summary>
		/// 	Opens the provided component within the provided region.
		/// </summary>
		/// <param name="entryPointComponentKey">
		/// 	The unique key for the entry point.
		/// </param>
		/// <param name="correlationId">
		/// 	A unique correlation ID of type <see cref="UiKey"/>, temporary assigned by
		/// 	the compositor, it could be assigned to a <see cref="IAmbassadorComponentDescriptor.ComponentKey"/>, if so.
		/// 	Use this correlation id to see if you already have a component bootstrapped from its
		/// 	locater within a particular region, in <see cref="IAmbassadorObserver"/> based implementations,
		/// 	to reposition the already existing component. (See Prerequisite: <see cref="WellKnownAmbassadorPrerequisites.AmbassadorObserver"/>
		/// 	as Optional).
		/// </param>
		/// <returns>
		/// 	An instance of <see cref="UiKey"/> determining the key of the main control opened, if any.
		/// 	Magneto based implementations, ignore this value, and use <see cref="GarlaTro.Shell.Contracts.Modularity.Entities.ILauncherActionDescriptor"/>
		/// 	from within the <see cref="GarlaTro.Shell.Contracts.IShell"/> to launch nested ambassador entry points, using a single process space.
		/// </returns>
		Task<UiKey> OpenViewFromEntryPointAsync(
			UiKey entryPointComponentKey,
			UiKey correlationId);

		/// <summary>
		/// 	Opens the provided component within the provided region. See:
		/// 	<see cref="OpenViewFromEntryPointAsync(UiKey, UiKey)"/>.
		/// </summary>
		/// <param name="serializedInnerState">
		/// 	A string containing serialized state for the specific entry point,
		/// 	so that it could load the same state.
		/// </param>
		/// <returns>
		/// 	An instance of <see cref="UiKey"/> determining the key of the main control opened, if any.
		/// </returns>
		Task<UiKey> OpenViewFromEntryPointAsync(
			UiKey entryPointComponentKey,
			UiKey correlationId,
			string serializedInnerState);

		/// <summary>
		/// 	Tell one of the components to bring itself to focus.
		/// 	This ends up bringing its parent to focus too, in the case parent is a Window.
		/// </summary>
		/// <param name="componentKey">
		/// 	The component to bring to focus.
		/// </param>
		/// <returns>
		/// 	True if it was successful, otherwise false.
		/// </returns>
		Task<bool> BringToFront(UiKey componentKey);

		/// <summary>
		/// 	Loads a set of ambassador components made persisten from the previous bundle state, in
		/// 	addition to restoring Windows for window type components.
		/// 
		/// 	This is generally called by Magneto specialized implementations where the internal layout
		/// 	is already supported by the framework.
		/// </summary>
		/// <param name="components">
		/// 	An array containing layout information required to load windows and other controls, etc.
		/// </param>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components);

		/// <summary>
		/// 	Gets the layout information, for windows and other components that have been opened by the
		/// 	ambassador instance.
		/// </summary>
		/// <returns>
		/// 	An array of layout information from the currently active ambassador process.
		/// 
		/// 	This function is implicitly called by Magneto specialized implementations where the internal layout
		/// 	is already supported by the framework. (MissionControl instance).
		/// </returns>
		Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync();

		/// <summary>
		/// 	Shuts down this ambassador application process and saves the ambassador
		/// 	positional layout.
		/// </summary>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task ShutdownApplicationAsync();
	}
}
