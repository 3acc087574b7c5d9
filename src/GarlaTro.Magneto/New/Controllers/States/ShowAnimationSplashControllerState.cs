/*
 * Controller state active while the splash window plays its show animation. Creating it raises the
 * started event; when the window reports the animation finished, it raises the completed event,
 * enables the window and moves to the state matching the window's WindowState, picking the
 * coefficient state for Normal. Closing from the window is cancelled for the whole animation.
 */
namespace GarlaTro.Magneto.New.Controllers.States
{
	using System;

	using BrariVan.Common;

	using GarlaTro.Magneto.New.Controllers.Commands;
	using GarlaTro.Magneto.New.Controllers.Events;
	using GarlaTro.Magneto.New.Views.Events;

	using System.Windows;

	internal sealed class ShowAnimationSplashControllerState : BaseSplashControllerState
	{
		public ShowAnimationSplashControllerState( ISplashControllerStateContext context )
			:
			base( context )
		{
			context.Raise( ShowAnimationStartedSplashControllerEvent.Default );
		}


		public override void Visit( ShowAnimationCompletedSplashWindowEvent windowEvent )
		{
			Guard.ArgumentIsNotNull( windowEvent, "windowEvent" );
			// Listeners hear of completion before the window is enabled and before the state
			// changes.
			Context.Raise( ShowAnimationCompletedSplashControllerEvent.Default );
			Context.Window.Enable();
			ISplashControllerState nextState = CreateNextState();
			Context.ChangeState( nextState );
		}


		public override void Visit( BringToFronthControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			Context.Window.BringWindowToFront();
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
					// Only this state maps Normal to the coefficient state rather than the plain
					// Normal state.
					return Context.CreateNormalWithCoefficientState();

				default:
					throw new InvalidOperationException( string.Format( "Invalid window state {0}", Context.Window.WindowState ) );
			}
		}
	}
}
