/*
 * Base class for a launched application instance. It keeps the launch message and leaves process
 * access, focusing, reloading and the actual close to subclasses. Closing goes through
 * CloseApplication, which wraps the subclass's DoCloseApplication in a logging correlation context
 * named after the instance id.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model
{
	public abstract class RunningApplicationBase : IRunningApplication
	{
		protected RunningApplicationBase(ILaunchMessage launchMessage)
		{
			LaunchMessage = launchMessage;
		}

		public ILaunchMessage LaunchMessage { get; }

		/// <summary>
		/// This property is virtual and has no setter or initializer, so it is null unless a
		/// subclass overrides it.
		/// </summary>
		public virtual IProcess Process { get; }

		public abstract event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed;
		public abstract int? ProcessId { get; }
		public abstract void BringToFront();

		public Task CloseApplication(AppClosingReason reason)
		{
			// The context is disposed as soon as DoCloseApplication returns its task, which can
			// happen before the close completes.
			using (LogContextExtensions.CreateCorrelationIdContext("Closing - " + LaunchMessage.AppInstanceId))
			{
				return DoCloseApplication(reason);
			}
		}

		protected abstract Task DoCloseApplication(AppClosingReason reason);

		public override string ToString()
		{
			// Only this method guards against a null launch message. The text has the form
			// AppKey#AppInstanceId (DisplayName).
			if (LaunchMessage != null)
			{
				return LaunchMessage.AppKey + "#" + LaunchMessage.AppInstanceId + " (" + LaunchMessage.Launchable.DisplayName + ")";
			}
			return "empty";
		}

		public abstract void TryReload(ILaunchMessage launchMessage);
	}
}
