/*
 * Extension helpers for unwrapping a blocking task wait and for reading a required attribute off a
 * type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
	internal static class Helper
	{
		private static readonly Action<Exception> PreserveInternalException;

		/// <summary>
		/// Binds Exception's non-public InternalPreserveStackTrace through reflection. If that
		/// fails, the error is swallowed and the delegate stays null, so PreserveStackTrace just
		/// returns its argument.
		/// </summary>
		static Helper()
		{
			try
			{
				var preserveStackTrace = typeof(Exception).GetMethod("InternalPreserveStackTrace",
					BindingFlags.NonPublic | BindingFlags.Instance);
				PreserveInternalException = (Action<Exception>)Delegate.CreateDelegate(typeof(Action<Exception>), preserveStackTrace);
			}
			catch
			{
				// No-op
			}
		}

		public static T WaitAndUnwrapException< T > ( this Task< T > task ) 
		{
			try
			{
				return task.Result;
			}
			catch (AggregateException ex)
			{
				// Several inner exceptions are rethrown as the AggregateException itself. A single
				// one is thrown directly, so callers can catch its real type.
				if (ex.InnerExceptions.Count > 1) throw;
				throw ex.InnerExceptions[0].PreserveStackTrace();
			}
		}

		public static TAttribute GetAttribute<TAttribute>( Type type) where TAttribute : Attribute
		{
			// Inherited attributes are not searched, the first match wins, and absence throws
			// ArgumentException.
			var attribute = type.GetCustomAttributes(typeof(TAttribute), false)
			                    .OfType< TAttribute >()
			                    .FirstOrDefault();
			if (attribute == null)
			{
				throw new ArgumentException(string.Format("Type {0} not marked by attribute {1}", type.Name, typeof(TAttribute).Name), "type");
			}
			return attribute;
		}

		private static Exception PreserveStackTrace(this Exception ex)
		{
			try
			{
				// This is what re-throw does but without changing the exception's StackTrace
				if (PreserveInternalException != null)
				{
					PreserveInternalException(ex);
				}
			}
			catch
			{
				// Ignore failures
			}
			return ex;
		}
	}
}
