/*
 * A shared input part whose KeyPressed event drops every handler, so no key press is ever reported
 * through it.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using UI.Contracts.Modularity.ComponentParts;
	using UI.Modularity.Controllers;

	public sealed class NopInputComponentPart : IInputComponentPart
	{
		public static readonly NopInputComponentPart Instance = new NopInputComponentPart();

		private NopInputComponentPart()
		{}

		public event EventHandler<KeyPressedEventArgs> KeyPressed { add { } remove { } }
	}
}
