namespace GarlaTro.Infrastructure.Contracts
{
    /// <summary>
    /// Whell known infrastructure services keys.
    /// </summary>
    public enum InfrastructurePrerequisites
    {
        /// <summary>
        /// Json serializer key.
        /// </summary>
        JsonSerializer,

        /// <summary>
        /// XML serializer key.
        /// </summary>
        XmlSerializer,

        /// <summary>
        /// Data contract XML serializer key.
        /// </summary>
        DataContractXmlSerializer
    }
}
