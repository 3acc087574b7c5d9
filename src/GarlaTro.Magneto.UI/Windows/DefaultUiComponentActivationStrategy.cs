/*
 * A component needs activation only when it was not restored from a saved layout.
 */
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
	internal class DefaultUiComponentActivationStrategy : IUiComponentActivationStrategy
	{
		public bool NeedsActivation(ComponentContext componentContext)
		{
			return !componentContext.IsRestoredFromLayout;
		}
	}
}
