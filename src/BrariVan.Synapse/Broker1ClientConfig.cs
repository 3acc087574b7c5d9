namespace BrariVan.Synapse
{
    using System.CodeDom.Compiler;
    using Client;

    /// <summary>
    /// Configuration holder for Synapse.Broker
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    internal sealed class Broker1ClientConfig : ClientConfig<IBroker1Client, Broker1ClientConfig>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Broker1ClientConfig"/> class.
        /// </summary>
        /// <param name="actionHost">The action host that has been implemented to host services</param>
        public Broker1ClientConfig(IBroker1ActionHost actionHost)
            : base(actionHost)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Broker1ClientConfig"/> class.
        /// </summary>
        /// <param name="clientOptions">The client options that have been created by the connection factories</param>
        internal Broker1ClientConfig(ClientOptions clientOptions)
            : base(clientOptions)
        {
        }
    }
}
