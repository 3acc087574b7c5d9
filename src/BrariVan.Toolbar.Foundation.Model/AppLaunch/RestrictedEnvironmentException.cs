/*
 * Exception type carrying a message and optional inner exception, with the serialization
 * constructor that the Serializable attribute relies on.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public class RestrictedEnvironmentException : Exception
	{
		public RestrictedEnvironmentException()
		{
		}

		public RestrictedEnvironmentException(string message) : base(message)
		{
		}

		public RestrictedEnvironmentException(string message, Exception inner) : base(message, inner)
		{
		}

		protected RestrictedEnvironmentException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
