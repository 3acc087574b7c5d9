/*
 * Shared data-free event raised by the show-animation state when the window reports its animation
 * finished, before the window is enabled again.
 */
namespace GarlaTro.Magneto.New.Controllers.Events
{
	using BrariVan.Common;

	internal sealed class ShowAnimationCompletedSplashControllerEvent : ISplashControllerEvent
	{
		public static readonly ShowAnimationCompletedSplashControllerEvent Default = new ShowAnimationCompletedSplashControllerEvent();

		private ShowAnimationCompletedSplashControllerEvent()
		{
		}


		public void Accept( ISplashControllerEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
