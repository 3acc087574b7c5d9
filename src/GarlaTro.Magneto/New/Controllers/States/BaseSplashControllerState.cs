/*
 * Gives every splash controller state default handling for each command and window event it can
 * visit, so a concrete state overrides only the ones it acts on. The context is given once at
 * construction and used for the state's whole life. A stage command goes straight to the context's
 * window, every other command goes back to the context through Postpone, and every window event is
 * dropped.
 */
namespace GarlaTro.Magneto.New.Controllers.States
{
	using BrariVan.Common;

	using GarlaTro.Magneto.New.Controllers.Commands;
	using GarlaTro.Magneto.New.Views.Events;

	/// <summary>
	/// Base of the controller's states. A command that a state does not handle is postponed
	/// through the context until a state that handles it is current; the stage goes to the window
	/// in every state; window events that a state does not handle are ignored.
	/// </summary>
	internal abstract class BaseSplashControllerState : ISplashControllerState
	{
		protected BaseSplashControllerState( ISplashControllerStateContext context )
		{
			Guard.ArgumentIsNotNull( context, "context" );
			Context = context;
		}

		protected ISplashControllerStateContext Context { get; private set; }


		public virtual void Visit( StageSplashControllerCommand command )
		{
			Guard.ArgumentIsNotNull( command, "command" );
			// The stage is applied to the window in every state that does not override this,
			// without waiting for a state that shows the window.
			Context.Window.SetStage( command.Stage );
		}

		public virtual void Visit( ShowWindowSplashControllerCommand command )
		{
			// The base state never runs a postponed command itself; only a state that overrides
			// this visit acts on it.
			Context.Postpone( command );
		}

		public virtual void Visit( BehindWindowSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( WindowRectSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( WindowStateSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( FreezeSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( WindowInfoSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( CloseSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( WindowSizeSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( WindowPositionSplashControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( SplashInfoControllerCommand command )
		{
			Context.Postpone( command );
		}

		public virtual void Visit( BringToFronthControllerCommand command )
		{
			Context.Postpone( command );
		}

		/// <summary>
		/// Events are dropped unless a state overrides the visit; position events report only moves
		/// the window did not make through SetWindowRect.
		/// </summary>
		public virtual void Visit( PositionChangedSplashWindowEvent windowEvent )
		{
		}

		public virtual void Visit( ShowAnimationCompletedSplashWindowEvent windowEvent )
		{
		}

		public virtual void Visit( StateChangedSplashWindowEvent windowEvent )
		{
		}

		public virtual void Visit( MouseLeftButtonDownSplashWindowEvent windowEvent )
		{
		}

		/// <summary>
		/// The event wraps the window's CancelEventArgs; a state that does not override this leaves
		/// the close uncancelled.
		/// </summary>
		public virtual void Visit( ClosingSplashWindowEvent windowEvent )
		{
		}

		public virtual void Visit( ClosedSplashWindowEvent windowEvent )
		{
		}
	}
}
