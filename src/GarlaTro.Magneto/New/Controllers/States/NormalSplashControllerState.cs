/*
 * Controller state for a normal, unscaled splash window whose rect equals
 * Context.OriginalWindowRect. Rect, position and size commands update the stored rect and apply
 * it, and user moves reported by the window are written back into it and re-raised as controller
 * events. A left mouse press switches to a drag state for the duration of DragMove and then
 * restores this same instance. Window state changes build a new state from the window's
 * WindowState, and closing from the window is cancelled.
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

	internal sealed class NormalSplashControllerState : BaseSplashControllerState
	{
		public NormalSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
			// A new instance immediately sets the window and its content to the stored rect.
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
			// Switching to the closed state first matters because this state cancels Closing
			// events from the window.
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
			// Location replaced, size kept: (10,20) on (100,50,800,600) gives (10,20,800,600),
			// then applied to the window.
			Context.OriginalWindowRect = new Rect( command.Point, Context.OriginalWindowRect.Size );
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowSizeSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// Size replaced, location kept: 640x480 on (100,50,800,600) gives (100,50,640,480).
			Context.OriginalWindowRect = new Rect( Context.OriginalWindowRect.Location, command.Size );
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowInfoSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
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


		public override void Visit( PositionChangedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			// Keeps the stored rect in step with where the user moved the window, so later size
			// commands and WindowInfo use the new location.
			Context.OriginalWindowRect = new Rect( windowEvent.Position, Context.OriginalWindowRect.Size );
			Context.Raise( new PositionChangedSplashControllerEvent( windowEvent.Position ) );
		}


		public override void Visit( StateChangedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			// Normal maps to another Normal state, whose constructor reapplies the stored rect.
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
		}


		public override void Visit( MouseLeftButtonDownSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			// The drag state is current only while DragMove runs; this same instance is then
			// restored, so its constructor is not run again and the rect is not reapplied.
			ISplashControllerState state = Context.CreateDragState();
			Context.ChangeState( state );
			Context.Window.DragMove();
			Context.ChangeState( this );
		}


		public override void Visit( ClosingSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			windowEvent.PreventClose();
		}


		private void ApplyOriginalWindowRect()
		{
			// Window rect and content size are both the stored rect, with no scaling.
			Context.Window.SetWindowRect( Context.OriginalWindowRect );
			Context.Window.SetSplashScreenContentSize( Context.OriginalWindowRect.Size );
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
					// Any window state other than the three handled ones throws.
					throw new InvalidOperationException( string.Format( "Invalid window state {0}", Context.Window.WindowState ) );
			}
		}
	}
}
