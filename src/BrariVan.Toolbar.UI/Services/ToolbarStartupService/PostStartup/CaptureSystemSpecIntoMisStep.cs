/*
 * Gathers the machine's specifications and hands them to the MIS client's system spec registration
 * as a post-startup step. Both collaborators arrive through the constructor and are kept
 * read-only, and Perform does not read the startup context it is given.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Model.Monitoring.ComputerSpec;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	public class CaptureSystemSpecIntoMisStep : IPostStartupStep
	{
		private readonly IComputerSpecificationService _computerSpecificationService;
		private readonly IMISServiceClient _misServiceClient;

		public CaptureSystemSpecIntoMisStep(
				IComputerSpecificationService computerSpecificationService,
				IMISServiceClient misServiceClient
			)
		{
			_computerSpecificationService = computerSpecificationService;
			_misServiceClient = misServiceClient;
		}
		/// <summary>
		/// The specs are collected first and then sent in one analytics call. An exception from
		/// either await fails the returned task.
		/// </summary>
		public async Task Perform(StartupContext startupContext)
		{
			var systemSpec = await _computerSpecificationService.RetrieveSystemSpecifications();
			// The fifteen fields are passed by position, so their order must match the parameter
			// order of RegisterSystemSpec; two swapped arguments of the same type would still
			// compile.
			await _misServiceClient.RegisterSystemSpec(
				systemSpec.AvailableMemoryMB,
				systemSpec.Processor,
				systemSpec.OSVersion,
				systemSpec.Culture,
				systemSpec.DefaultBrowser,
				systemSpec.FlashVersion,
				systemSpec.DotNetVersion,
				systemSpec.AvailableJWSVersion,
				systemSpec.AvailablePlugins,
				systemSpec.OSSession,
				systemSpec.AutostartEnabled,
				systemSpec.AdobeReaderVersions,
				systemSpec.DotNetUpdates,
				systemSpec.VideoAdapterInfo,
				systemSpec.WindowsTheme
			);
		}
	}
}
