/*
 * Controller state for a minimized splash window. Rect, position and size commands only update
 * Context.OriginalWindowRect and do not touch the window; the Normal and Maximized states apply
 * the stored rect in their constructors once a state change leaves this state. Other commands act
 * on the window directly, and close requests from the window itself are cancelled.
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

	internal sealed class MinimizedSplashControllerState : BaseSplashControllerState
	{
		public MinimizedSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
		}


		public override void Visit( BehindWindowSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.SetBehindWindow( command.BehindWindowHandle );
		}


		public override void Visit( CloseSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// The state is left before the window is told to close, because Closing events handled
			// by this state are cancelled.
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
			// Not applied to the minimized window; the next Normal or Maximized state's
			// constructor applies it.
			Context.OriginalWindowRect = command.Rect;
		}


		public override void Visit( WindowPositionSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Keeps the stored size and replaces only the location, e.g. (5,5) on (100,50,800,600)
			// gives (5,5,800,600).
			Context.OriginalWindowRect = new Rect( command.Point, Context.OriginalWindowRect.Size );
		}


		public override void Visit( WindowSizeSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Keeps the stored location and replaces only the size.
			Context.OriginalWindowRect = new Rect( Context.OriginalWindowRect.Location, command.Size );
		}


		public override void Visit( WindowInfoSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			var windowInfo = new WindowInfo( Context.OriginalWindowRect, Context.Window.WindowState );
			// Reports the stored rect together with the window's current state, which here is
			// normally Minimized.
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
			// A restore or maximize from the window picks the matching state, whose constructor
			// then applies whatever rect was stored while minimized.
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
		}


		public override void Visit( ClosingSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			windowEvent.PreventClose();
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
					// Window states outside the three handled values raise an exception instead of
					// changing state.
					throw new InvalidOperationException( string.Format( "Invalid window state {0}", Context.Window.WindowState ) );
			}
		}
	}
}
