using System;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
	/// <summary>
	/// Size and age limits for gathering and pruning logs. Override can only lower them.
	/// </summary>
	public sealed class LoggingPreferences
	{
		public LoggingPreferences()
		{
			// 30 MiB = 31,457,280 bytes. The app folder cap is 50 MiB = 52,428,800, a single file
			// 5 MiB = 5,242,880, and the cut size 512 KiB = 524,288.
			MaxSizeOfLogsToSend = 30 * 1024 * 1024;
			MaxSizeOfAppLogsToSend = 30 * 1024 * 1024;
			MaxAppLogDirectorySize = 50 * 1024 * 1024;
			MaxLogFileSize = 5 * 1024 * 1024;
			LogFileCutSize = 512 * 1024;
			MaxLogFileAgeInDays = 30;
			MaxLogArchiveFileAgeInDays = 7;
		}

		/// <summary>
		/// Maximum log size to send, bytes
		/// </summary>
		public long MaxSizeOfLogsToSend { get; set; }

		/// <summary>
		/// Maximum log size to send, bytes
		/// </summary>
		public long MaxSizeOfAppLogsToSend { get; set; }

		/// <summary>
		/// To prevent infinite growth of folders
		/// If set to a none positive value the Pruning will not be applied.
		/// </summary>
		public long MaxAppLogDirectorySize { get; set; }

		public long MaxLogFileSize { get; set; }

		public int LogFileCutSize { get; set; }

		/// <summary>
		/// The age of a log file that should be kept, days
		/// </summary>
		public double MaxLogFileAgeInDays { get; set; }

		/// <summary>
		/// The age of a log archive file that should be kept, days
		/// </summary>
		public int MaxLogArchiveFileAgeInDays { get; set; }

		/// <summary>
		/// Each limit becomes the smaller of the override value and the current value, and a null
		/// member keeps the current one. Example: 1 MiB against 30 MiB gives 1 MiB, while 100 MiB
		/// keeps 30 MiB. The archive age is never overridden. The argument must not be null.
		/// </summary>
		public LoggingPreferences Override(CleanUpPreferenceOverride cleanUpPreferenceOverride)
		{
			return new LoggingPreferences
			{
				MaxSizeOfLogsToSend = Math.Min(cleanUpPreferenceOverride.MaxSizeOfLogsToSend ?? MaxSizeOfLogsToSend, MaxSizeOfLogsToSend),
				MaxSizeOfAppLogsToSend = Math.Min(cleanUpPreferenceOverride.MaxSizeOfAppLogsToSend ?? MaxSizeOfAppLogsToSend, MaxSizeOfAppLogsToSend),
				MaxAppLogDirectorySize = Math.Min(cleanUpPreferenceOverride.MaxAppLogDirectorySize ?? MaxAppLogDirectorySize, MaxAppLogDirectorySize),
				MaxLogFileSize = Math.Min(cleanUpPreferenceOverride.MaxLogFileSize ?? MaxLogFileSize, MaxLogFileSize),
				LogFileCutSize = Math.Min(cleanUpPreferenceOverride.LogFileCutSize ?? LogFileCutSize, LogFileCutSize),
				MaxLogFileAgeInDays = Math.Min(cleanUpPreferenceOverride.MaxLogFileAgeInDays ?? MaxLogFileAgeInDays, MaxLogFileAgeInDays),
				MaxLogArchiveFileAgeInDays = MaxLogArchiveFileAgeInDays,
			};
		}

		/// <summary>
		/// One shared instance. Override always returns a new object and leaves this one unchanged.
		/// </summary>
		public static readonly LoggingPreferences Default = new LoggingPreferences();
	}
}
