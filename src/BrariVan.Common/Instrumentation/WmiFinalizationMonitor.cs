/*
 * A WMI-exposed wrapper that lets management tools tune and trigger an
 * IManagedFinalizationMonitor. Every instance reports the key "default". Initialize has to run
 * before either task, because both tasks use the monitor it stores.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management.Instrumentation;
using BrariVan.Common.Finalization;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace BrariVan.Common.Instrumentation
{
	[ManagementEntity(Singleton = false)]
	[ManagementQualifier("Description", Value = "Wmi Finalization Monitor")]
	internal sealed class WmiFinalizationMonitor
	{
		[ManagementKey]
		public string Id
		{
			get { return "default"; }
		}

		[ManagementTask]
		public void Setup(string checkPeriod, string assertUiEnabled)
		{
			try
			{
				var defaultTraceListener = Debug.Listeners.OfType<DefaultTraceListener>()
					.SingleOrDefault();

				if (defaultTraceListener != null)
				{
					// bool.Parse accepts "true" or "false" in any casing; any other text throws
					// and goes to the exception policy.
					defaultTraceListener.AssertUiEnabled = bool.Parse(assertUiEnabled);
				}

				// Takes TimeSpan text such as "00:05:00" for five minutes. Failures are rethrown
				// only when the "Instrumentation" policy's Handle returns true.
				_finalizationMonitor.SetCheckPeriod(TimeSpan.Parse(checkPeriod));
			}
			catch (Exception ex)
			{
				if (ex.Handle("Instrumentation"))
				{
					throw;
				}
			}
		}

		[ManagementTask]
		public void Check()
		{
			try
			{
				_finalizationMonitor.Check();
			}
			catch (Exception ex)
			{
				if (ex.Handle("Instrumentation"))
				{
					throw;
				}
			}
		}

		internal void Initialize(IManagedFinalizationMonitor finalizationMonitor)
		{
			_finalizationMonitor = finalizationMonitor;
		}

		IManagedFinalizationMonitor _finalizationMonitor;
	}
}
