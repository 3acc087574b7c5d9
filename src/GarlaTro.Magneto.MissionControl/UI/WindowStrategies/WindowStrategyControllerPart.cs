/*
 * Supplies fixed window strategy settings for a family key given at construction: not modal,
 * detached from any owner, no preset placement, and with the position and activation strategies
 * applied. Every setter discards its value, so these settings cannot change after creation.
 */
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
	internal sealed class WindowStrategyControllerPart : IWindowStrategyControllerPart
	{
		private readonly UiKey _familyKey;
		public WindowStrategyControllerPart(UiKey familyKey)
		{
			_familyKey = familyKey;
		}
		
		public bool IsModal
		{
			get { return false; }
			set { }
		}

		public bool IsPositionAlreadySet
		{
			get { return false; }
			set { }
		}

		public UiKey FamilyKey
		{
			get { return _familyKey; }
			set { }
		}

		public bool ShouldApplyActivationStrategy
		{
			get { return true; }
		}

		public bool ShouldApplyPositionStrategy
		{
			get { return true; }
			set { }
		}

		public WindowOwnerOption OwnerSpecification
		{
			get { return WindowOwnerOption.Detached; }
			set { }
		}

		public WindowPlacement? WindowPlacement
		{
			get { return null; }
			set { }
		}
	}
}
