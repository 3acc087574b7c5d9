/*
 * Supplies the machine name, taking the command-line value when present and otherwise the
 * operating system's name.
 */
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model
{
	internal sealed class SystemEnvironment : ISystemEnvironment
	{
		private readonly ICommandLineArguments _commandLineArguments;

		public SystemEnvironment(ICommandLineArguments commandLineArguments)
		{
			_commandLineArguments = commandLineArguments;
		}

		/// <summary>
		/// Only a null value falls back to the system name; an empty string from the arguments is
		/// returned as it is.
		/// </summary>
		public string MachineName => _commandLineArguments.MachineName ?? System.Environment.MachineName;
	}
}
