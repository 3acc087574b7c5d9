/*
 * Controller state for a maximized splash window. Context.OriginalWindowRect holds the
 * un-maximized rect; every rect, position or size command updates it and then re-derives the
 * maximized rect through GetMaximisedWindowRect and pushes that to the window. Window state
 * changes are answered by building a fresh state from the window's current WindowState and handing
 * it to the context, while close requests coming from the window itself are cancelled, so closing
 * goes through the close command.
 */
namespace GarlaTro.Magneto.New.Controllers.States
{
	using System;

	using BrariVan.Common;

	using GarlaTro.Magneto.New.Controllers.Commands;
	using GarlaTro.Magneto.New.Controllers.Events;
	using GarlaTro.Magneto.New.Views.Events;

	using System.Windows;

	using GarlaTro.Magneto.Contracts;

	internal sealed class MaximizedSplashControllerState : BaseSplashControllerState
	{
		public MaximizedSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
			// Entering the state applies the stored rect at once, so a freshly created instance
			// always resizes the window to the maximized rect.
			ApplyOriginalWindowRect();
		}


		public override void Visit( BehindWindowSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.SetBehindWindow( command.BehindWindowHandle );
		}


		public override void Visit( CloseSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Closing events reaching this state are cancelled, so the controller leaves this
			// state before asking the window to close.
			ISplashControllerState nextState = Context.CreateClosedState();
			Context.ChangeState( nextState );
			Context.Window.Close();
		}


		public override void Visit( FreezeSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.Disable();
			Context.Raise( FreezedSplashControllerEvent.Default );
		}


		public override void Visit( WindowRectSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.OriginalWindowRect = command.Rect;
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowPositionSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Only the location changes; the stored size is kept. Position (10,20) on a stored
			// (100,50,800,600) gives (10,20,800,600).
			Context.OriginalWindowRect = new Rect( command.Point, Context.OriginalWindowRect.Size );
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowSizeSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Only the size changes; the stored location is kept. Size 1024x768 on
			// (100,50,800,600) gives (100,50,1024,768).
			Context.OriginalWindowRect = new Rect( Context.OriginalWindowRect.Location, command.Size );
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowInfoSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Reports the stored un-maximized rect, not the maximized rect currently on screen.
			var windowInfo = new WindowInfo( Context.OriginalWindowRect, Context.Window.WindowState );
			command.SetWindowInfo( windowInfo );
		}


		public override void Visit( WindowStateSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.WindowState = command.WindowState;
		}


		public override void Visit( BringToFronthControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.BringWindowToFront();
		}


		public override void Visit( StateChangedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			// Even when the window is still maximized a new instance is created, whose constructor
			// reapplies the maximized rect.
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
		}


		public override void Visit( ClosingSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			windowEvent.PreventClose();
		}


		private void ApplyOriginalWindowRect()
		{
			// The content is sized to the derived maximized rect, not to the stored original size.
			Rect rect = Context.GetMaximisedWindowRect( Context.OriginalWindowRect );
			Context.Window.SetWindowRect( rect );
			Context.Window.SetSplashScreenContentSize( rect.Size );
		}


		private ISplashControllerState CreateNextState()
		{
			switch ( Context.Window.WindowState )
			{
				case WindowState.Maximized:
					return Context.CreateMaximizedState();

				case WindowState.Minimized:
					return Context.CreateMinimizedState();

				case WindowState.Normal:
					return Context.CreateNormalState();

				default:
					// Only Maximized, Minimized and Normal are mapped; any other value stops the
					// transition with an exception.
					throw new InvalidOperationException( string.Format( "Invalid window state {0}", Context.Window.WindowState ) );
			}
		}
	}
}
