/*
 * Wraps a Synapse endpoint id string, which can be built directly, through implicit conversion
 * from a string, or from the command-line endpoint argument, and converts back to its id.
 */
using Common.Logging;
using BrariVan.Synapse.Client.Internal;

namespace BrariVan.Synapse.Client
{
    public sealed class Endpoint
    {
        private static readonly ILog Log = LogManager.GetLogger<Endpoint>();

        public Endpoint(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }

        /// <summary>
        /// Lets a plain string be passed wherever an Endpoint is expected, as
        /// SynapseClientFactory.Create does.
        /// </summary>
        public static implicit operator Endpoint(string endpointId)
        {
            return new Endpoint(endpointId);
        }

        /// <summary>
        /// Converting a null Endpoint throws NullReferenceException, because ID is read without a
        /// check.
        /// </summary>
        public static implicit operator string(Endpoint endpoint)
        {
            return endpoint.ID;
        }

        public static Endpoint Create(string id)
        {
            return new Endpoint(id);
        }

        /// <summary>
        /// A missing argument and an empty one both throw.
        /// </summary>
        public static Endpoint FromCommandLine()
        {
            string argumentValue = CommandLine.ReadEndpointArgumentValue();
            if (string.IsNullOrEmpty(argumentValue))
            {
                throw new System.InvalidOperationException("Command line argument 'synapse.endpoint' not found");
            }
            return new Endpoint(argumentValue);
        }

        /// <summary>
        /// Falls back on a missing or empty argument; the default itself is not checked and may be
        /// null or empty.
        /// </summary>
        public static Endpoint FromCommandLineOrDefault(string defaultEndpointId)
        {
            string argumentValue = CommandLine.ReadEndpointArgumentValue();
            if (string.IsNullOrEmpty(argumentValue))
            {
                Log.DebugFormat("Using default endpoint \"{0}\" because endpoint was not provided in command line", defaultEndpointId);
                return new Endpoint(defaultEndpointId);
            }
            return new Endpoint(argumentValue);
        }

        /// <summary>
        /// Returns the raw id, so log and exception messages that interpolate an Endpoint show only
        /// the id.
        /// </summary>
        public override string ToString()
        {
            return ID;
        }
    }
}
