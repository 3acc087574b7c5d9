/*
 * A shared close part that does nothing. It can never be closed, Close returns false, writes to
 * CanBeClosed are ignored, and its three events drop every handler.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.ComponentModel;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopCloseComponentPart : ICloseComponentPart
	{
		public static readonly NopCloseComponentPart Instance = new NopCloseComponentPart();

		private NopCloseComponentPart()
		{}

		public event CancelEventHandler Closing { add { } remove { } }

		public event EventHandler CanBeClosedChanged { add { } remove { } }

		public event EventHandler Closed { add { } remove { } }

		public bool CanBeClosed
		{
			get
			{
				return false;
			}
			set
			{}
		}

		public bool Close()
		{
			return false;
		}
	}
}
