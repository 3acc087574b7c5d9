/*
 * Answers both directions of application-name mapping with fixed values and logs a warning on each
 * call, so MetadataService has a working map before a real one is supplied.
 */
using Common.Logging;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Core
{
	internal sealed class ApplicationMapStub : IApplicationMap
	{
		private static readonly ILog Logger = LogManager.GetLogger<ApplicationMapStub>();
		public IApplicationReference MapName(string applicationName)
		{
			Logger.WarnFormat("ApplicationMap is not set, but invoked MapName({0})", applicationName);
			// Every input name yields this same reference, version 1.
			var nameReference = new NameReference("AlertsNotifier", 1);
			return new ApplicationReference("BrariVan", nameReference);
		}
		public string MapName(IApplicationReference reference)
		{
			Logger.WarnFormat("ApplicationMap is not set, but invoked MapName({0})", reference);
			return "AN";
		}
	}
}
