/*
 * Controller state for a normal window drawn larger than its visible content.
 * Context.OriginalWindowRect holds the visible area; GetWindowRect scales it by the window's
 * AnimationSizeCoefficient around its centre to get the real window rect. Commands update the
 * visible area and re-derive the window rect, and position reports from the window are turned back
 * into visible-area positions. State changes and mouse presses move to the state matching the
 * window's WindowState and forward the same event to it.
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
	using GarlaTro.UI.Utility;

	internal sealed class NormalWithCoefficientSplashControllerState : BaseSplashControllerState
	{
		/// <summary>
		/// Unlike the Normal and Maximized states, the constructor does not apply the rect to the
		/// window.
		/// </summary>
		public NormalWithCoefficientSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
		}


		/// <summary>
		/// Scales the visible area by the coefficient and keeps its centre fixed. Visible
		/// (100,100,200,100) with coefficient 1.5: size 300x150, X = 100 - (300-200)/2 = 50, Y =
		/// 100 - (150-100)/2 = 75, giving (50,75,300,150). A coefficient of 1 returns the input
		/// rect.
		/// </summary>
		public static Rect GetWindowRect( Rect visibleAreaRect, double coefficient )
		{
			var windowSize = new Size( visibleAreaRect.Width * coefficient, visibleAreaRect.Height * coefficient );
			return new Rect( new Point( visibleAreaRect.X - (windowSize.Width - visibleAreaRect.Width) / 2.0, visibleAreaRect.Y - (windowSize.Height - visibleAreaRect.Height) / 2.0 ), windowSize );
		}


		public override void Visit( BehindWindowSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.SetBehindWindow( command.BehindWindowHandle );
		}


		public override void Visit( CloseSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// The state is left before closing the window, since Closing events reaching this
			// state are cancelled.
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
			// The stored value is the visible area; the window itself receives the enlarged rect
			// computed from it.
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowPositionSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.OriginalWindowRect = new Rect( command.Point, Context.OriginalWindowRect.Size );
			ApplyOriginalWindowRect();
		}


		public override void Visit( WindowSizeSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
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
			// Stores the visible area at the centred offset from the reported window position,
			// using the stored size for the visible area and the enlarged size for the window, and
			// reports that position to listeners.
			Size visibleAreaSize = Context.OriginalWindowRect.Size;
			Rect windowRect = new Rect( windowEvent.Position, GetWindowRect( Context.OriginalWindowRect, Context.Window.AnimationSizeCoefficient ).Size );
			// Reverses GetWindowRect: window position (50,75), window size 300x150 and visible
			// size 200x100 give visible position (50+50, 75+25) = (100,100).
			var visibleAreaPosition = new Point( windowEvent.Position.X + (windowRect.Width - visibleAreaSize.Width) / 2, windowEvent.Position.Y + (windowRect.Height - visibleAreaSize.Height) / 2 );

			Context.OriginalWindowRect = new Rect( visibleAreaPosition, visibleAreaSize );
			Context.Raise( new PositionChangedSplashControllerEvent( visibleAreaPosition ) );
		}


		public override void Visit( StateChangedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
			// The same event is forwarded to the new state, so that state handles it too; for
			// Normal it gets the state from CreateNormalState, not another coefficient state.
			nextState.Visit( windowEvent );
		}


		public override void Visit( MouseLeftButtonDownSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
			// The press is handed to the newly created state, which starts the drag there; this
			// coefficient state is not the one returned to afterwards.
			nextState.Visit( windowEvent );
		}


		public override void Visit( ClosingSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			windowEvent.PreventClose();
		}


		private void ApplyOriginalWindowRect()
		{
			Rect windowRect = GetWindowRect( Context.OriginalWindowRect, Context.Window.AnimationSizeCoefficient );
			// The screen is chosen by the visible area's top-left corner, not by the enlarged
			// window's corner.
			Screen screen = Screen.FromPoint( Context.OriginalWindowRect.Location );

			// The enlarged rect is used only if its top-left lies inside that screen's
			// DPI-converted bounds; otherwise the window gets the unscaled visible rect. With
			// bounds starting at (0,0), visible (0,0,200,100) and coefficient 1.5 give a corner at
			// (-50,-25), so the fallback is taken.
			if ( !screen.ConvertRectWithDpi( screen.Bounds ).Contains( windowRect.Location ) )
			{
				windowRect = Context.OriginalWindowRect;
			}

			Context.Window.SetWindowRect( windowRect );
			// The content always gets the visible-area size, whichever window rect was applied.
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
					// Only the three handled window states are mapped; others throw.
					throw new InvalidOperationException( string.Format( "Invalid window state {0}", Context.Window.WindowState ) );
			}
		}
	}
}
