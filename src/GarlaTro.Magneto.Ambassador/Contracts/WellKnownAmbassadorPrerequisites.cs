using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Holds a collection of ambassador prerequisites defined by the ambassador framework, please
	/// 	consult the documentation on prerequisites available in the GarlaTro Platform Guide on
	/// 	how to use these <see cref="Prerequisite{TValue}"/>.
	/// </summary>
	public static class WellKnownAmbassadorPrerequisites
	{
		/// <summary>
		/// Private so callers can reach this permission only through the MissionControlConnected
		/// field below.
		/// </summary>
		private enum PermissionType { MissionControlConnected }

		/// <summary>
		/// 	The observer type for ambassador applications.
		/// </summary>
		public static readonly Prerequisite<IAmbassadorObserver> AmbassadorObserver =
			new Prerequisite<IAmbassadorObserver>(PrerequisiteOptions.OptionalConnection);

		/// <summary>
		/// 	Gets the unique ID for the window <see cref="IAmbassadorApplicationController"/>.
		/// </summary>
		public static readonly Prerequisite<Container<string>> AmbassadorIdPrerequisite =
			new KeyedPrerequisite<AmbassadorPrerequisites, Container<string>>(AmbassadorPrerequisites.AmbassadorId);

		/// <summary>
		/// 	Gets a bool value, which representes if Mission Control is connected to ambassador or not, this value defines
		/// 	wheter the ambassador application can communicate or not for the observer notifications back.
		/// </summary>
		public static readonly Prerequisite<bool>
			MissionControlConnected = new Permission<PermissionType>(PermissionType.MissionControlConnected);
	}
}
