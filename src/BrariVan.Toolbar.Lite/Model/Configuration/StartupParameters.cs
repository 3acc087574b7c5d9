/*
 * Holds the command-line arguments fixed at construction, plus a settable default location. The
 * array is kept as given, without copying.
 */
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	public class StartupParameters : IStartupParameters
	{
		private readonly string[] _commandLineArguments;

		public StartupParameters(string[] commandLineArguments)
		{
			_commandLineArguments = commandLineArguments;
		}

		public string[] CommandLineArguments => _commandLineArguments;
		public string DefaultLocation { get; set; }
	}
}
