/*
 * Spaces three menu order values one fixed step apart; Step is 134217727, so Preferences is
 * 671088635.
 */
using System;


namespace GarlaTro.UI.Contracts
{
	public static class WellKnownApplicationMenuOrder
	{
		private const Int32 Step = Int32.MaxValue >> 4;

		public static readonly Int32 Workspaces 			= 3 * Step;
		public static readonly Int32 RelatedApplications 	= 4 * Step;
		public static readonly Int32 Preferences 			= 5 * Step;
	}
}
