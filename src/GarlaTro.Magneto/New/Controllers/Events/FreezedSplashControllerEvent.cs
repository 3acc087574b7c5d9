/*
 * Data-free event shared as one instance, raised by the Normal, Maximized, Minimized and
 * coefficient states right after they disable the window.
 */
namespace GarlaTro.Magneto.New.Controllers.Events
{
	using BrariVan.Common;

	internal sealed class FreezedSplashControllerEvent : ISplashControllerEvent
	{
		public static readonly FreezedSplashControllerEvent Default = new FreezedSplashControllerEvent();

		private FreezedSplashControllerEvent()
		{
		}


		public void Accept( ISplashControllerEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
