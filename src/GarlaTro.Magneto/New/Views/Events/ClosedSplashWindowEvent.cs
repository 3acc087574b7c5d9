namespace GarlaTro.Magneto.New.Views.Events
{
	using BrariVan.Common;

	/// <summary>
	/// Raised by the window once it has closed. Carries no payload, so the single shared Default is used.
	/// </summary>
	internal sealed class ClosedSplashWindowEvent : ISplashWindowEvent
	{
		public static readonly ClosedSplashWindowEvent Default = new ClosedSplashWindowEvent();

		private ClosedSplashWindowEvent()
		{
		}


		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
