/*
 * Data-free command kept as one shared instance behind a private constructor; each state that
 * handles it calls the window's BringWindowToFront.
 */
namespace GarlaTro.Magneto.New.Controllers.Commands
{
	using BrariVan.Common;

	internal sealed class BringToFronthControllerCommand : ISplashControllerCommand
	{
		public static readonly BringToFronthControllerCommand Default = new BringToFronthControllerCommand();

		private BringToFronthControllerCommand()
		{
		}


		public void Accept( ISplashControllerCommandVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
