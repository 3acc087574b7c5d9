namespace BrariVan.Toolbar.Foundation.Logging
{
    /// <summary>
    /// The initiator and correlation id stacks of one logical call, captured so that work run later
    /// on another thread logs under them.
    /// </summary>
    public sealed class CorrelationContext
    {
        public CorrelationContext(string[] initiators, string[] correlationIds)
        {
            Initiators = initiators;
            CorrelationIds = correlationIds;
        }

        public string[] Initiators { get; }

        public string[] CorrelationIds { get; }
    }
}
