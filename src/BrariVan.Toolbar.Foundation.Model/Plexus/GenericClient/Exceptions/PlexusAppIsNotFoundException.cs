/*
 * Distinct exception types for failures of the generic client: an unknown app, an unknown service,
 * a service without the requested method, a subscription to a unary method, and a unary call on a
 * streaming method. Each carries only a message, so callers can tell failures apart by catch type
 * alone.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.Exceptions
{
    public class PlexusAppIsNotFoundException : Exception
    {
        public PlexusAppIsNotFoundException(string message) : base(message) { }
    }

    public class PlexusServiceIsNotFoundException : Exception
    {
        public PlexusServiceIsNotFoundException(string message) : base(message) { }
    }

    public class PlexusServiceDoNotProvideMethodException : Exception
    {
        public PlexusServiceDoNotProvideMethodException(string message) : base(message) { }
    }

    public class SubscriptionToUnaryMethodException : Exception
    {
        public SubscriptionToUnaryMethodException(string message) : base(message) { }
    }

    public class UnaryCallOnStreamMethodException : Exception
    {
        public UnaryCallOnStreamMethodException(string message) : base(message) { }
    }
}
