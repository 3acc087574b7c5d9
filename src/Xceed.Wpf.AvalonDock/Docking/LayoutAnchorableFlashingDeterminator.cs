/*
 * Decides whether a docked tab needs attention. A flashing descriptor with caption flashing is
 * required, and any missing controller or descriptor means no attention. It counts when no
 * activation controller exists or the item is inactive.
 */
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.WinAPI;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace Xceed.Wpf.AvalonDock.Docking
{
	internal class LayoutAnchorableFlashingDeterminator : ILayoutAnchorableFlashingDeterminator
	{
		public bool NeedsAttention(IVisualEffectsComponentController visualEffectsComponentController, IActivationController activationController)
		{
			FlashingDescriptor flashingDescriptor;
			if (visualEffectsComponentController == null)
			{
				return false;
			}

			flashingDescriptor = visualEffectsComponentController.FlashingDescriptor;
			if (flashingDescriptor == null)
			{
				return false;
			}

			if (!flashingDescriptor.Options.HasFlag(FlashWindowOptions.FlashCaption))
			{
				return false;
			}

			if (activationController == null)
			{
				return true;
			}

			if (!activationController.IsActive)
			{
				return true;
			}

			// When active, attention is needed only without FlashTimerOrNoForefground.
			return !flashingDescriptor.Options.HasFlag(FlashWindowOptions.FlashTimerOrNoForefground);
		}
	}
}
