namespace GarlaTro.Magneto.New.Views.Events
{
	using BrariVan.Common;

	/// <summary>
	/// Raised by the window when the left mouse button goes down on it, which starts a drag. Carries no payload, so the single shared Default is used.
	/// </summary>
	internal sealed class MouseLeftButtonDownSplashWindowEvent : ISplashWindowEvent
	{
		public static readonly MouseLeftButtonDownSplashWindowEvent Default = new MouseLeftButtonDownSplashWindowEvent();

		private MouseLeftButtonDownSplashWindowEvent()
		{
		}


		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
