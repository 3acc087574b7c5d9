/*
 * Data-free event kept as one shared instance behind a private constructor; Accept rejects a null
 * visitor and dispatches to its matching Visit overload.
 */
namespace GarlaTro.Magneto.New.Controllers.Events
{
	using BrariVan.Common;

	internal sealed class ClosedSplashControllerEvent : ISplashControllerEvent
	{
		public static readonly ClosedSplashControllerEvent Default = new ClosedSplashControllerEvent();

		private ClosedSplashControllerEvent()
		{
		}


		public void Accept( ISplashControllerEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
