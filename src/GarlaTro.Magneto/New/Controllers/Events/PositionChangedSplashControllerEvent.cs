/*
 * Event carrying a point: the Normal state raises it with the window's reported position, the
 * coefficient state with the computed visible-area position instead.
 */
namespace GarlaTro.Magneto.New.Controllers.Events
{
	using System.Windows;

	using BrariVan.Common;

	internal sealed class PositionChangedSplashControllerEvent : ISplashControllerEvent
	{
		public PositionChangedSplashControllerEvent( Point position )
		{
			Position = position;
		}

		public Point Position { get; private set; }

		public void Accept( ISplashControllerEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
