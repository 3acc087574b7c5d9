/*
 * Stands for an application instance that has already exited. It has no process id, and closing,
 * reloading, bringing to front and setting a closing reason do nothing. Subscribing to
 * ApplicationClosed invokes the handler immediately with the stored exit code, or 0 when it is
 * null, and the reason AppClosingReason.No. A subscriber therefore learns at once that the
 * instance is closed.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
	public class ClosedApplicationInstance : RunningApplicationBase, IIndirectlyClosableApp
	{
		private readonly uint? _exitCode;

		public ClosedApplicationInstance(uint? exitCode, ILaunchMessage launchMessage)
			: base(launchMessage)
		{
			_exitCode = exitCode;
		}

		public override int? ProcessId => null;

		public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed
		{
			// The handler is never stored, which is why remove has nothing to undo.
			add => value(this, new ApplicationClosedEventArgs((int)(_exitCode ?? 0), AppClosingReason.No));
			remove { }
		}


		public override void BringToFront()
		{
		}

		protected override Task DoCloseApplication(AppClosingReason reason)
		{
			return TaskHelper.CompletedTask;
		}

		public override void TryReload(ILaunchMessage launchMessage)
		{
		}
		public void SetClosingReason(AppClosingReason closingReason)
		{
		}
	}
}
