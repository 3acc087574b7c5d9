namespace GarlaTro.Magneto.New.Views.Events
{
	using BrariVan.Common;

	/// <summary>
	/// Raised by the window after its WindowState has changed; the state reads the new value from the window. Carries no payload, so the single shared Default is used.
	/// </summary>
	internal sealed class StateChangedSplashWindowEvent : ISplashWindowEvent
	{
		public static readonly StateChangedSplashWindowEvent Default = new StateChangedSplashWindowEvent();

		private StateChangedSplashWindowEvent()
		{
		}


		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
