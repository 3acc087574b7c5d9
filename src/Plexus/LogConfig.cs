/*
 * Keeps one shared logger factory, which starts as the no-op factory.
 */
namespace Plexus
{
	public static class LogConfig
	{
		private static ILoggerFactory _loggerFactory = NoopLoggerFactory.Instance;
		public static ILoggerFactory LoggerFactory
		{
			get
			{
				return _loggerFactory;
			}
			set
			{
				// Assigning null stores the no-op factory instead of null.
				_loggerFactory = value ?? NoopLoggerFactory.Instance;
			}
		}
	}
}
