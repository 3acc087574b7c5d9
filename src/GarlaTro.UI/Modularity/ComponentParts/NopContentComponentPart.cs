/*
 * A shared content part that holds nothing: both properties always read null and ignore any value
 * written to them.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System.Windows;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopContentComponentPart : IContentComponentPart
	{
		public static readonly NopContentComponentPart Instance = new NopContentComponentPart();

		private NopContentComponentPart()
		{}

		public object Content
		{
			get
			{
				return null;
			}
			set
			{}
		}

		public DataTemplate ContentTemplate
		{
			get
			{
				return null;
			}
			set
			{}
		}
	}
}
