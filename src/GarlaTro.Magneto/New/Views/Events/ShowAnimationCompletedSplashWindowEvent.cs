namespace GarlaTro.Magneto.New.Views.Events
{
	using BrariVan.Common;

	/// <summary>
	/// Raised by the window when its show animation has finished. Carries no payload, so the single shared Default is used.
	/// </summary>
	internal sealed class ShowAnimationCompletedSplashWindowEvent : ISplashWindowEvent
	{
		public static readonly ShowAnimationCompletedSplashWindowEvent Default = new ShowAnimationCompletedSplashWindowEvent();

		private ShowAnimationCompletedSplashWindowEvent()
		{
		}


		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
