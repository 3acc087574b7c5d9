namespace GarlaTro.Contracts.Logging
{
    /// <summary>
    /// Defines common log correlation headers used by all ISVs.
    /// </summary>
    public static class LogCorrelationIdHeaders
    {
        /// <summary>
        /// Defines the HTTP and WCF header that should be used to set the logging correlation Id.
        /// </summary>
        public const string CorrelationIdHeaderName = "CorrelationId";

        /// <summary>
        /// Defines the HTTP and WCF header that should be used to set the initiator id.
        /// </summary>
        public const string InitiatorHeaderName = "Initiator";

        /// <summary>
        /// Defines the URL used for the log properties initiator header to identify calls between processes.
        /// </summary>
        public const string ToolbarWcfHeaderUrl = "tbng://internal";
    }
}
