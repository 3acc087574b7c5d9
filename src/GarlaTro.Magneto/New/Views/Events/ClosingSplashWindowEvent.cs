namespace GarlaTro.Magneto.New.Views.Events
{
	using System.ComponentModel;

	using BrariVan.Common;

	/// <summary>
	/// Raised by the window while it is closing, with the window's own closing arguments;
	/// PreventClose cancels the close.
	/// </summary>
	internal sealed class ClosingSplashWindowEvent : ISplashWindowEvent
	{
		private readonly CancelEventArgs _closingArgs;

		public ClosingSplashWindowEvent( CancelEventArgs closingArgs )
		{
			Guard.ArgumentIsNotNull( closingArgs, "closingArgs" );
			_closingArgs = closingArgs;
		}

		public void PreventClose()
		{
			_closingArgs.Cancel = true;
		}

		public void Accept( ISplashWindowEventVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
