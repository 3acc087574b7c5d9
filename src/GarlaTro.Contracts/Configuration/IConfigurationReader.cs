namespace GarlaTro.Contracts.Configuration
{
    /// <summary>
    /// Provides access to an application configuration.
    /// </summary>
    public interface IConfigurationReader
    {
        /// <summary>
        /// Reads the application configuration.
        /// </summary>
        IApplicationConfiguration Read();
    }

}
