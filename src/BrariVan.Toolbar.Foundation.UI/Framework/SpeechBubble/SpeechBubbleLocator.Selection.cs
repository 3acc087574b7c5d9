using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	internal partial class SpeechBubbleLocator
	{
		/// <summary>
		/// The first placement, in order of preference, whose bubble fits the working area; when
		/// none fits, the most preferred placement anyway.
		/// </summary>
		private SpeechBubbleLocation SelectLocation(SpeechBubbleLocation[] allLocations, IEnumerable<SpeechBubbleLocation> fittingLocations)
		{
			var fitting = fittingLocations.ToArray();
			return FirstByPreference(fitting) ?? FirstByPreference(allLocations);
		}

		private SpeechBubbleLocation FirstByPreference(SpeechBubbleLocation[] locations)
		{
			return Placements
				.Select(placement => locations.FirstOrDefault(location => location.Placement == placement))
				.FirstOrDefault(location => location != null);
		}
	}
}
