/*
 * Carries a native window handle to the controller state that visits it; the Normal, Maximized,
 * Minimized and coefficient states pass it to the window's SetBehindWindow.
 */
namespace GarlaTro.Magneto.New.Controllers.Commands
{
	using System;

	using BrariVan.Common;

	internal sealed class BehindWindowSplashControllerCommand : ISplashControllerCommand
	{
		public BehindWindowSplashControllerCommand( IntPtr behindWindowHandle )
		{
			BehindWindowHandle = behindWindowHandle;
		}


		public IntPtr BehindWindowHandle { get; private set; }

		public void Accept( ISplashControllerCommandVisitor visitor )
		{
			Guard.ArgumentIsNotNull( visitor, "visitor" );
			visitor.Visit( this );
		}
	}
}
