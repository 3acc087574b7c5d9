using System;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Represents a collection of well-known state keys for the ambassador framework.
	/// </summary>
	public static class WellKnownAmbassadorStateKeys
	{
		/// <summary>
		/// 	The state key for the <see cref="MissionControlComponentLayout"/>
		/// 	type of state objects, version 1.
		/// </summary>
		public static readonly StateKey<MissionControlComponentLayout>
			MissionControlComponentLayoutStateKeyV1 =
				new StateKey<MissionControlComponentLayout>(1, Guid.Parse("7AFE7A89-0D4B-41D6-B3DB-534DC12BF5CC"));
	}
}
