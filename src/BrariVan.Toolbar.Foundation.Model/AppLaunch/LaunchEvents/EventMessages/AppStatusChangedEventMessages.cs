/*
 * Defines the five immutable event messages that AppLaunchEventProvider pushes through its
 * subjects and AppLaunchEventReporter reads. Each constructor stores its arguments as get-only
 * properties without checks, so a null argument is carried through to subscribers. Every message
 * holds the ILaunchMessage of the launch alongside the data for its stage.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages
{
	using System;
	using Applications.Contracts;
	using DataAccess.Analytic;

	public class AppClosedEventMessage : IAppStatusChangedEventMessage
	{
		public AppClosedEventMessage(ILaunchMessage launchMessage, int exitCode, AppClosingReason appClosingReason)
		{
			LaunchMessage = launchMessage;
			ExitCode = exitCode;
			AppClosingReason = appClosingReason;
		}

		public ILaunchMessage LaunchMessage { get; }

		public int ExitCode { get; }

		public AppClosingReason AppClosingReason { get; }
	}

	public class LaunchCancelledEventMessage : IAppStatusChangedEventMessage
	{
		public LaunchCancelledEventMessage(ILaunchMessage launchMessage, string cancelReason)
		{
			LaunchMessage = launchMessage;
			CancelReason = cancelReason;
		}

		public ILaunchMessage LaunchMessage { get; }

		/// <summary>
		/// Free-text reason that the reporter sends both in the technical event and as the reason
		/// of the RegisterAppFailedToStart call.
		/// </summary>
		public string CancelReason { get; }
	}

	public class LaunchedEventMessage : IAppStatusChangedEventMessage
	{
		public LaunchedEventMessage(ILaunchMessage launchMessage, IRunningApplication runningApplication)
		{
			LaunchMessage = launchMessage;
			RunningApplication = runningApplication;
		}

		public ILaunchMessage LaunchMessage { get; }

		public IRunningApplication RunningApplication { get; }
	}

	public class LaunchFailedEventMessage : IAppStatusChangedEventMessage
	{
		public LaunchFailedEventMessage(ILaunchMessage launchMessage, Exception exception)
		{
			LaunchMessage = launchMessage;
			Exception = exception;
		}

		public ILaunchMessage LaunchMessage { get; }

		/// <summary>
		/// The reporter reads only the Message text of this exception.
		/// </summary>
		public Exception Exception { get; }
	}

	public class LaunchingEventMessage : IAppStatusChangedEventMessage
	{
		public LaunchingEventMessage(ILaunchMessage launchMessage)
		{
			LaunchMessage = launchMessage;
		}

		public ILaunchMessage LaunchMessage { get; }
	}
}
