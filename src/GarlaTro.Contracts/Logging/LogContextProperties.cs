namespace GarlaTro.Contracts.Logging
{
    /// <summary>
    /// Lists the log properties used to handle the logging context.
    /// </summary>
    public static class LogContextProperties
    {
        /// <summary>
        /// Defines logging property name for the correlationid.
        /// </summary>
        public const string CorrelationId = "correlationid";

        /// <summary>
        /// Defines logging property name for the initiator.
        /// </summary>
        public const string Initiator = "initiator";
    }
}
