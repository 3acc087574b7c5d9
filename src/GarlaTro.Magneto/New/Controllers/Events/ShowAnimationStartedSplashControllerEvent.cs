/*
 * Shared data-free event raised from the show-animation state's constructor, so listeners get it
 * as soon as that state is created.
 */
namespace GarlaTro.Magneto.New.Controllers.Events
{
	using BrariVan.Common;

	internal sealed class ShowAnimationStartedSplashControllerEvent : ISplashControllerEvent
	{
		public static readonly ShowAnimationStartedSplashControllerEvent Default = new ShowAnimationStartedSplashControllerEvent();

		private ShowAnimationStartedSplashControllerEvent()
		{
		}


		public void Accept( ISplashControllerEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
