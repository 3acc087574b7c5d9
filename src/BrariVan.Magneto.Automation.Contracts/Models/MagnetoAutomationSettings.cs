/*
 * Immutable settings that hold whether automation is enabled and an optional server port; the port
 * defaults to null.
 */
namespace BrariVan.Magneto.Automation.Contracts.Models
{
	public class MagnetoAutomationSettings
	{
		public MagnetoAutomationSettings(bool enabled, int? serverPort = null)
		{
			Enabled = enabled;
			ServerPort = serverPort;
		}

		public bool Enabled { get; }
		public int? ServerPort { get; }
	}
}
