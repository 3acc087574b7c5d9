/*
 * A shared enable part that always reports enabled and ignores writes to IsEnabled.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopEnableComponentPart : IEnableComponentPart
	{
		public static readonly NopEnableComponentPart Instance = new NopEnableComponentPart();

		private NopEnableComponentPart()
		{}

		public bool IsEnabled
		{
			get
			{
				return true;
			}
			set
			{}
		}
	}
}
