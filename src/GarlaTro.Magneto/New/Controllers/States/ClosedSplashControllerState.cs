namespace GarlaTro.Magneto.New.Controllers.States
{
	// GarlaTro.Magneto.New.Controllers.States.ClosedSplashControllerState: the controller's last
	// state. The states that change to it close the window after the change; the init state closes
	// a window never shown.

	using BrariVan.Common;

	using GarlaTro.Magneto.Contracts;
	using GarlaTro.Magneto.New.Controllers.Commands;
	using GarlaTro.Magneto.New.Controllers.Events;
	using GarlaTro.Magneto.New.Views.Events;

	/// <summary>
	/// Last state. The session learns of the close as the state is entered, also when the window
	/// was never shown; the window's own close goes through, and later commands change nothing.
	/// </summary>
	internal sealed class ClosedSplashControllerState : BaseSplashControllerState
	{
		public ClosedSplashControllerState( ISplashControllerStateContext context )
			: base( context )
		{
			context.Raise( ClosedSplashControllerEvent.Default );
		}


		public override void Visit( StageSplashControllerCommand command )
		{
		}

		public override void Visit( ShowWindowSplashControllerCommand command )
		{
		}

		public override void Visit( BehindWindowSplashControllerCommand command )
		{
		}

		public override void Visit( WindowRectSplashControllerCommand command )
		{
		}

		public override void Visit( WindowStateSplashControllerCommand command )
		{
		}

		public override void Visit( FreezeSplashControllerCommand command )
		{
		}

		public override void Visit( CloseSplashControllerCommand command )
		{
		}

		public override void Visit( WindowSizeSplashControllerCommand command )
		{
		}

		public override void Visit( WindowPositionSplashControllerCommand command )
		{
		}

		public override void Visit( SplashInfoControllerCommand command )
		{
		}

		public override void Visit( BringToFronthControllerCommand command )
		{
		}


		public override void Visit( WindowInfoSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// The last known rect is still answered, so a caller waiting on the task is released.
			command.SetWindowInfo( new WindowInfo( Context.OriginalWindowRect, Context.Window.WindowState ) );
		}
	}
}
