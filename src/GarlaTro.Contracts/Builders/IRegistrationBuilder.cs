namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Interface for registration builder.
    /// </summary>
    public interface IRegistrationBuilder : IPrerequisiteBuilder
    {
        /// <summary>
        /// Gets the registration instance builder.
        /// </summary>
        IRegistrationInstanceBuilder RegistrationInstanceBuilder { get; }
    }
}
