/*
 * Rethrows exceptions through an exception service found on first use: the enlightenment
 * provider's IExceptionServices if it offers one, otherwise DefaultExceptionServices.
 */
using System.Reactive.PlatformServices;

namespace System.Reactive
{
    internal static class ExceptionHelpers
    {
		public static void Throw(this Exception exception)
		{
			s_services.Value.Rethrow(exception);
		}

		/// <summary>
		/// A null exception is ignored, so this can follow any call that may or may not have stored
		/// an error.
		/// </summary>
		public static void ThrowIfNotNull(this Exception exception)
		{
			if (exception != null)
			{
				s_services.Value.Rethrow(exception);
			}
		}

		private static PlatformServices.IExceptionServices Initialize()
		{
			return PlatformEnlightenmentProvider.Current.GetService<IExceptionServices>() ?? new DefaultExceptionServices();
		}

		/// <summary>
		/// Lazy in its default thread-safe mode runs Initialize once, on the first Throw or
		/// ThrowIfNotNull.
		/// </summary>
		private static Lazy<PlatformServices.IExceptionServices> s_services = new Lazy<PlatformServices.IExceptionServices>(Initialize);
	}
}
