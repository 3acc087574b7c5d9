namespace GarlaTro.Magneto.New.Controllers.States
{
	// GarlaTro.Magneto.New.Controllers.States.DragSplashControllerState: the state while the user
	// drags the window. The normal state makes it current for the length of Window.DragMove and
	// then restores itself.

	using System.Windows;

	using BrariVan.Common;

	using GarlaTro.Magneto.New.Controllers.Events;
	using GarlaTro.Magneto.New.Views.Events;

	/// <summary>
	/// The window follows the mouse: its moves are recorded and reported, commands wait (postponed
	/// by the base) until the normal state is back, and a user close is refused.
	/// </summary>
	internal sealed class DragSplashControllerState : BaseSplashControllerState
	{
		public DragSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
		}


		public override void Visit( PositionChangedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			Context.OriginalWindowRect = new Rect( windowEvent.Position, Context.OriginalWindowRect.Size );
			Context.Raise( new PositionChangedSplashControllerEvent( windowEvent.Position ) );
		}


		public override void Visit( ClosingSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			windowEvent.PreventClose();
		}
	}
}
