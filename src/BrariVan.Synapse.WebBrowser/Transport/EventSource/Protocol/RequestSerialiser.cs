/*
 * Parses one incoming JSON text into a typed request message. The envelope is read as a
 * DtoMessage, and its type string selects the message class, which receives the envelope's id and
 * payload unchanged. Log types become a LogRequestMessage with a level, and error logs carry a
 * second JSON document in their payload holding the message and the stack trace. Parse failures
 * are logged, and unknown types fall through. Both cases return null instead of throwing, so
 * callers must handle null.
 */
using System;
using Common.Logging;
using BrariVan.Synapse.WebBrowser.Transport.Message;
using Newtonsoft.Json;
using LogLevel = BrariVan.Synapse.WebBrowser.Transport.Message.LogLevel;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource.Protocol
{
    public sealed class RequestSerialiser
    {
        private static readonly ILog Log = LogManager.GetLogger<RequestSerialiser>();

        public IRequestMessage Deserialise(string value)
        {
            try
            {
                // A JSON "null" input yields a null dtoMessage; reading its Type then throws, the
                // exception is caught below, and null is returned.
                var dtoMessage = JsonConvert.DeserializeObject<DtoMessage>(value);
                switch (dtoMessage.Type)
                {
                    case "init":
                        // Init carries no id or payload, so the envelope's values are discarded.
                        return new InitialiseRequestMessage();
                    case "configure":
                        return new ConfigureRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "invoke":
                        return new InvokeRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "discover":
                        return new DiscoverRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "discoverByApplication":
                        return new DiscoverByApplicationRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "discoverByAction":
                        return new DiscoverByActionRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "discoverByInput":
                        return new DiscoverByInputRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "discoverByInputOutput":
                        return new DiscoverByInputOutputRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "disposeRequest":
                        return new DisposeRequestRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "onNext":
                        return new NotifyOnNextRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "onError":
                        return new NotifyOnErrorRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "onCompleted":
                        return new NotifyOnCompletedRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "dispose":
                        return new DisposeRequestMessage(dtoMessage.ContextId, dtoMessage.Payload);
                    case "logError":
                    case "logInfo":
                    case "logWarning":
                        // The level comes from the type string: "logWarning" gives Warning, and
                        // "logInfo" falls through to the default, Info.
                        var logLevel = ParseLogLevel(dtoMessage.Type);
                        string payload, stackTrace;
                        if (dtoMessage.Type == "logError")
                        {
                            // For error logs the payload is itself JSON, e.g.
                            // {"message":"boom","stack":"..."}, which is split into text and stack
                            // trace.
                            var errorDto = JsonConvert.DeserializeObject<ErrorDto>(dtoMessage.Payload);
                            payload = errorDto.Message;
                            stackTrace = errorDto.StackTrace;
                        }
                        else
                        {
                            payload = dtoMessage.Payload;
                            // Non-error logs get an empty stack trace rather than null.
                            stackTrace = "";
                        }

                        return new LogRequestMessage(dtoMessage.ContextId, payload, logLevel, stackTrace);
                }
            }
            catch (Exception e)
            {
                Log.Error("Cannot deserialise message", e);
            }

            // Reached both for an unrecognised type and after a logged exception.
            return null;
        }

        private static LogLevel ParseLogLevel(string value)
        {
            switch (value)
            {
                case "logWarning":
                    return LogLevel.Warning;
                case "logError":
                    return LogLevel.Error;
                default:
                    return LogLevel.Info;
            }
        }

        /// <summary>
        /// The nested JSON shape of a logError payload, keyed "message" and "stack".
        /// </summary>
        private struct ErrorDto
        {
            [JsonProperty("message")]
            public string Message { get; set; }

            [JsonProperty("stack")]
            public string StackTrace { get; set; }
        }
    }
}
