namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
	/// <summary>
	/// Null members keep the current preference. Through LoggingPreferences.Override a value can
	/// tighten a limit but never loosen it.
	/// </summary>
	public sealed record CleanUpPreferenceOverride
	{
		/// <summary>
		/// Maximum total log size to send, bytes
		/// </summary>
		public long? MaxSizeOfLogsToSend { get; set; }

		/// <summary>
		/// Maximum per app log size to send, bytes
		/// </summary>
		public long? MaxSizeOfAppLogsToSend { get; set; }

		/// <summary>
		/// To prevent infinite growth of folders
		/// If set to a none positive value the Pruning will not be applied.
		/// </summary>
		public long? MaxAppLogDirectorySize { get; set; }

		/// <summary>
		/// Maximum size of log file to send, bytes
		/// </summary>
		public long? MaxLogFileSize { get; set; }

		/// <summary>
		/// To prevent the infinite size growths of the log, it is cut when the threshold is reached
		/// </summary>
		public int? LogFileCutSize { get; set; }

		/// <summary>
		/// Max log files age, days
		/// </summary>
		public double? MaxLogFileAgeInDays { get; set; }

		/// <summary>
		/// Should one log file held regardless of MaxLogFileAgeInDays
		/// </summary>
		public bool KeepLatestLog { get; set; }

		/// <summary>
		/// One shared instance: one hour of logs (1/24 day), and total, single-file and cut sizes
		/// of 1 MiB = 1,048,576 bytes each.
		/// </summary>
		public static CleanUpPreferenceOverride RecentEvent { get; } = new CleanUpPreferenceOverride
		{
			MaxLogFileAgeInDays = 1.0 / 24,
			MaxSizeOfLogsToSend = 1024 * 1024,
			LogFileCutSize = 1024 * 1024,
			MaxLogFileSize = 1024 * 1024,
			KeepLatestLog = true,
		};
	}
}
