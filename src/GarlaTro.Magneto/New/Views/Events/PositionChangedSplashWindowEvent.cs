namespace GarlaTro.Magneto.New.Views.Events
{
	using System.Windows;

	using BrariVan.Common;

	/// <summary>
	/// Raised by the window after it has moved; Position is its new top-left corner.
	/// </summary>
	internal sealed class PositionChangedSplashWindowEvent : ISplashWindowEvent
	{
		public PositionChangedSplashWindowEvent( Point position )
		{
			Position = position;
		}

		public Point Position { get; private set; }

		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
