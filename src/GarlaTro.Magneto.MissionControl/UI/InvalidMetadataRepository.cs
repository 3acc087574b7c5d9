/*
 * Implements the metadata repository for the case where loading failed: it keeps the exception it
 * was given and rethrows that same object from every member. Callers therefore meet the load error
 * wherever they first query metadata, rather than at the point where the repository was built.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
	internal sealed class InvalidMetadataRepository : IMetadataRepository
	{
		private readonly Exception _error;

		public InvalidMetadataRepository(Exception error)
		{
			// A null error is rejected here; otherwise every later throw _error would itself fail
			// with a NullReferenceException.
			Guard.ArgumentIsNotNull(error, "error");

			_error = error;
		}

		public bool IsSingletonEntryPointView(DesktopShellApplicationEntryPointDto entryPoint)
		{
			// Throwing a stored exception object in .NET resets its stack trace to this throw
			// site, so each call overwrites the trace left by earlier ones.
			throw _error;
		}

		public string GetApplicationBundleId(string applicationId)
		{
			throw _error;
		}

		public TimeSpan GetApplicationShutdownTimeout(string applicationId)
		{
			throw _error;
		}

		public byte[] GetViewIcon(DesktopShellApplicationEntryPointDto entryPoint)
		{
			throw _error;
		}

		public string GetViewTitle(DesktopShellApplicationEntryPointDto entryPoint)
		{
			throw _error;
		}

		public System.Windows.Size? GetViewSize(DesktopShellApplicationEntryPointDto entryPoint)
		{
			throw _error;
		}

		public UiKey GetEntryPointViewFactoryKey(DesktopShellApplicationEntryPointDto entryPoint)
		{
			throw _error;
		}

		public IEnumerable<string> GetApplications(string bundleId)
		{
			throw _error;
		}
	}
}
